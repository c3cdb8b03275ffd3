/*
 * Carries a submitted value and a flag for DropDownWindow.SubmittedEvent. The routed event is
 * fixed by the base constructor, and both values can be changed through their setters.
 */
using System;
using System.Windows;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    ///  提供有关 <see cref="DropDownWindow.SubmittedEvent"/> 事件的信息。
    /// </summary> 
    public class SubmittedEventArgs : RoutedEventArgs
    {

        /// <summary>
        /// Read and written only through AllowValueSynchronize; nothing in this class acts on it.
        /// </summary>
        private bool _allowValueSynchronize;
        private object _value;

        /// <summary>初始化 SubmittedEventArgs 类的新实例。</summary>
        /// <param name="allowValueSynchronize">指示值向外传播点的布尔值</param>
        /// <param name="value">值。</param>
        /// <param name="source">此事件的目标对象</param>
        public SubmittedEventArgs(bool allowValueSynchronize, object value, object source)
            : base(DropDownWindow.SubmittedEvent, source)
        {
            // The source is passed to the base constructor along with SubmittedEvent, so these
            // arguments always identify that routed event.
            _allowValueSynchronize = allowValueSynchronize;
            _value = value;
        }


        /// <summary>获取或设置指示值是否向外传播。</summary>
        /// <returns> 返回<see cref="bool"/> 值的兼容类型。</returns>
        public bool AllowValueSynchronize
        {
            get
            {
                return _allowValueSynchronize;
            }
            // Handlers receive this same object, so a handler that changes the flag or the value
            // affects what later handlers, and the code that raised the event, read back.
            set
            {
                _allowValueSynchronize = value;
            }
        }

        /// <summary>获取或设置提交值。</summary>
        /// <returns> 返回<see cref="Object"/>。</returns>
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }       
    }
}
