/*
 * Hosts a Popup as the whole visual tree of a control whose template is built in code rather than
 * loaded from a style. The static constructor makes that template the default for every instance
 * and also turns off focus, tab stops and the input method for the host. OnApplyTemplate finds the
 * Popup named PART_HostPopup and exposes it through HostPopup, which stays null until a template
 * has been applied. It also gives the Popup the name scope of the first visual child of the owning
 * DropDownWindow's templated parent.
 */
using GrapeCity.Wpf.SpreadSheet;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Size = System.Windows.Size;
using System.Runtime.CompilerServices;
using System.Windows.Media;

/// <summary>表示内部定义的 <see cref="T:System.Windows.Controls.Primitives.Popup" />。</summary>
internal class DropDownHost : Control
{
    /// <summary>标识 <see cref="HostPopup" />。</summary>
    private const string PART_Popup = "PART_HostPopup";
    /// <summary>标识 <see cref="DropDownWindow" />。</summary>
    private DropDownWindow _dropDownWindow;
    /// <summary>初始化 DropDownHost 类的新实例。</summary>
    /// <param name="parent">所属的 DropDownWindow。</param>
    public DropDownHost(DropDownWindow parent)
    {
        // The parent may be null; OnApplyTemplate then skips the name-scope step and only resolves
        // the Popup.
        this._dropDownWindow = parent;
    }

    /// <summary>化一次性（针对特定类型）的类构造函数。</summary>
    static DropDownHost()
    {
        Type forType = typeof(DropDownHost);
        // Keying the default style on DropDownHost itself makes theme style lookup match this
        // exact type.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(forType, new FrameworkPropertyMetadata(forType));
        // The template is built once here, and because it is the metadata default, every
        // DropDownHost shares that same instance.
        ControlTemplate popupRootTemplate = GetDefaultControlTemplate();
        Control.TemplateProperty.OverrideMetadata(forType, new FrameworkPropertyMetadata(popupRootTemplate));
        // The host cannot take keyboard focus or be tabbed to, and the input method is disabled on
        // it by default.
        Control.IsTabStopProperty.OverrideMetadata(forType, new FrameworkPropertyMetadata(false));
        UIElement.FocusableProperty.OverrideMetadata(forType, new FrameworkPropertyMetadata(false));
        InputMethod.IsInputMethodEnabledProperty.OverrideMetadata(forType, new PropertyMetadata(false));
    }

    /// <summary>获取 DropDownHost 类的默认 <see cref="T:System.Windows.Controls.ControlTemplate" />。</summary>
    /// <returns>DropDownHost 类的默认 <see cref="T:System.Windows.Controls.ControlTemplate" />。</returns>
    private static ControlTemplate GetDefaultControlTemplate()
    {
        FrameworkElementFactory root = new FrameworkElementFactory(typeof(Popup), PART_Popup);
        ControlTemplate template = new ControlTemplate(typeof(DropDownHost));
        template.VisualTree = root;
        // Sealing makes the shared template read-only, so no instance can change it after it has
        // been registered as the default.
        template.Seal();
        return template;
    }

    /// <summary>当在派生类中重写时，将在模板生成树中引用任何显式的模板部件时对其进行访问。</summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // The as-cast yields null if the control is given another template that has no Popup named
        // PART_HostPopup.
        this._Popup = base.GetTemplateChild(PART_Popup) as Popup;
        if (_dropDownWindow != null)
        {
            DependencyObject ownerTemplatedParent = _dropDownWindow.TemplatedParent;
            if (ownerTemplatedParent != null)
            {
                // The count is checked first because GetChild throws when index 0 is out of range
                // on an element with no visual children.
                if (VisualTreeHelper.GetChildrenCount(ownerTemplatedParent) > 0)
                {
                    DependencyObject child0 = VisualTreeHelper.GetChild(ownerTemplatedParent, 0);
                    if (child0 != null)
                    {
                        System.Windows.Markup.INameScope ns0 = NameScope.GetNameScope(child0);
                        // Popup content is displayed in its own visual tree, so borrowing this
                        // scope lets names inside the popup resolve against the same scope as the
                        // owner's template root.
                        NameScope.SetNameScope(_Popup, ns0);
                    }
                }
            }
        }
       
    }

    /// <summary>获取与当前 <see cref="T:DropDownHost" /> 关联的 <see cref="T:System.Windows.Controls.Primitives.Popup" />。</summary>
    /// <returns>与当前 <see cref="T:DropDownHost" /> 关联的 <see cref="T:System.Windows.Controls.Primitives.Popup" />。</returns>
    public Popup HostPopup => this._Popup;

    // 成员
    private Popup _Popup;
}
