/*
 * Event data for the automatic creation of a list column. It can be cancelled through the
 * inherited Cancel flag, names the bound property and its type, and holds the column that was
 * built for it. Only Column can be replaced by a handler; the property name and type are fixed
 * when the object is constructed.
 */
using System;
using System.ComponentModel;
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// 提供事件AutoGeneratingListColumn =数据 <a href="t_SpreadSheet_CellType_Editors_Column_ListColumn_Column">列／ListColumn列</a>事件。
/// </summary>
public class AutoGeneratingListColumnEventArgs : CancelEventArgs
{
    private ListColumn _column;

    private string _propertyName;

    private Type _propertyType;

    /// <summary>
    /// 类的新实例<see cref="T:SpreadSheet.CellType.Editors.AutoGeneratingListColumnEventArgs" />。
    /// </summary>
    /// <param name="propertyName">属性的名称。</param>
    /// <param name="propertyType">属性的类型。</param>
    /// <param name="column">表示ListColumn列。</param>
    public AutoGeneratingListColumnEventArgs(string propertyName, Type propertyType, ListColumn column)
    {
        // Goes through the property setters. PropertyName and PropertyType have private setters,
        // so within this class the constructor is the only place that sets them.
        this.Column = column;
        this.PropertyName = propertyName;
        this.PropertyType = propertyType;
    }

    /// <summary>
    /// 得到或设置<a href="t_SpreadSheet_CellType_Editors_Column_ListColumn_Column">列／ListColumn的ListColumn栏</a>列该事件所涉及的数据。
    /// </summary>
    public ListColumn Column
    {
        get
        {
            return _column;
        }
        // Public setter, so a handler may swap in a different ListColumn; null is not rejected.
        set
        {
            _column = value;
        }
    }

    /// <summary>
    /// 获取列对应的对象的属性的名称。
    /// </summary>
    public string PropertyName
    {
        get
        {
            return _propertyName;
        }
        private set
        {
            _propertyName = value;
        }
    }

    /// <summary>
    /// 获取列对应的对象的属性的类型。
    /// </summary>
    public Type PropertyType
    {
        get
        {
            return _propertyType;
        }
        private set
        {
            _propertyType = value;
        }
    }
}
