/*
 * A ListBox that fills itself, through reflection, with the values of a class's static properties,
 * and keeps the selected item and Value in step. Changing ClassType or MemberType calls
 * _BindItems, which builds one StaticMemberPickerValue per distinct property value, but only while
 * the list is still empty. Each item's IsSelected change is pushed into Value. A Value change
 * marks the matching items and updates ValueString. If Value is set before any items exist, the
 * control can infer MemberType from KnownClassTypes, and that inference is what triggers binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a list that allows you to pick/assign a static value
    /// or Singleton from a class.
    /// </summary>
    [DesignTimeVisible(false)]
    public class StaticMemberPicker : ListBox
    {
        #region Public Dependency Property Members

        /// <summary>
        /// Reflection flags used by _BindItems when it lists properties of the class; it has no
        /// change callback, so it only matters when items are first bound.
        /// </summary>
        public static readonly DependencyProperty BindingFlagsProperty = DependencyProperty.Register("BindingFlags",
            typeof (BindingFlags), typeof (StaticMemberPicker), new PropertyMetadata(BindingFlags.Static | BindingFlags.Public));
        /// <summary>
        /// Class whose properties are listed; when null, _BindItems looks the class up in
        /// KnownClassTypes by MemberType.
        /// </summary>
        public static readonly DependencyProperty ClassTypeProperty = DependencyProperty.Register("ClassType", typeof(Type), typeof(StaticMemberPicker), 
            new PropertyMetadata(null, (obj, e) => ((StaticMemberPicker)obj)._BindItems()));
        /// <summary>
        /// Filter on property types, which also serves as the KnownClassTypes key.
        /// </summary>
        public static readonly DependencyProperty MemberTypeProperty = DependencyProperty.Register("MemberType", typeof(Type), typeof(StaticMemberPicker), 
            new PropertyMetadata(null, (obj, e) => ((StaticMemberPicker)obj)._BindItems()));
        /// <summary>
        /// The selected member's value, or a string that is matched against each item value's
        /// ToString().
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(StaticMemberPicker),
            new PropertyMetadata(null, (obj, e) => ((StaticMemberPicker) obj)._OnValueChanged(e.OldValue, e.NewValue)));
        /// <summary>
        /// Display name of the selected item, written by the control itself.
        /// </summary>
        public static readonly DependencyProperty ValueStringProperty = DependencyProperty.Register("ValueString", typeof(string), typeof(StaticMemberPicker), new UIPropertyMetadata(null));

        #endregion

        #region WPF Managed Public Members

        public BindingFlags BindingFlags
        {
            get { return (BindingFlags)GetValue(BindingFlagsProperty); }
            set { SetValue(BindingFlagsProperty, value); }
        }

        public Type ClassType
        {
            get { return (Type)GetValue(ClassTypeProperty); }
            set { SetValue(ClassTypeProperty, value); }
        }

        public Type MemberType
        {
            get { return (Type)GetValue(MemberTypeProperty); }
            set { SetValue(MemberTypeProperty, value); }
        }

        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string ValueString
        {
            get { return (string)GetValue(ValueStringProperty); }
            set { SetCurrentValue(ValueStringProperty, value); }
        }

        #endregion

        #region Public Static Members

        /// <summary>
        /// Maps a value type to the class holding its predefined static instances, e.g. Color to
        /// Colors, so a picker given only a MemberType or a Value still knows which class to list.
        /// </summary>
        public static readonly Dictionary<Type, Type> KnownClassTypes;

        #endregion

        #region Constructor

        static StaticMemberPicker()
        {
            KnownClassTypes = new Dictionary<Type, Type>();
            KnownClassTypes.Add(typeof(FontStyle), typeof(FontStyles));
            KnownClassTypes.Add(typeof(FontWeight), typeof(FontWeights));
            KnownClassTypes.Add(typeof(FontStretch), typeof(FontStretches));
            KnownClassTypes.Add(typeof(Color), typeof(Colors));
            KnownClassTypes.Add(typeof(Brush), typeof(Brushes));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StaticMemberPicker),
                new FrameworkPropertyMetadata(typeof(StaticMemberPicker)));            
        }

        #endregion

        #region Implementation

        /// <summary>
        /// When the keyboard focus is on an item in the list box, the Tab key selects that item
        /// and raises a click on its container.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Tab)
            {
                UIElement uiElement = Keyboard.FocusedElement as UIElement;
                if (uiElement == null)
                    return;

                // Finds the item container that holds the focused element; the cast on the next
                // line assumes every item is a StaticMemberPickerValue, as _BindItems adds them.
                DependencyObject dependency = ContainerFromElement(uiElement);
                if (dependency != null)
                {
                    StaticMemberPickerValue category = (StaticMemberPickerValue)ItemContainerGenerator.ItemFromContainer(dependency);
                    if (!category.IsSelected)
                        category.IsSelected = true;

                    // The click is raised with the container as its source, so handlers see which
                    // item was chosen.
                    RoutedEventArgs routedEventArgs = new RoutedEventArgs(ButtonBase.ClickEvent, dependency);
                    RaiseEvent(routedEventArgs);
                    e.Handled = true;
                }
            }
        }

        private void _OnValueChanged(object oldValue, object newValue)
        {
            // With no items yet there is nothing to select, so the only work is to infer
            // MemberType, whose change callback binds the items.
            if (!this.HasItems)
            {
                // Strings are skipped because a string Value stands for a member name, not a
                // member's type.
                if (newValue != null && MemberType == null && !(newValue is string))
                {
                    Type inferredType = newValue.GetType();
                    // Walks up the base types until one is a KnownClassTypes key; for example, a
                    // SolidColorBrush value reaches Brush, so MemberType becomes Brush and Brushes
                    // is listed. If no ancestor matches, the walk ends at null and the value's own
                    // type is used.
                    while (inferredType != null && !KnownClassTypes.ContainsKey(inferredType))
                        inferredType = inferredType.BaseType;
                    MemberType = inferredType ?? newValue.GetType();
                }
                return;
            }

            StaticMemberPickerValue foundValue = null;
            // Every item's IsSelected is rewritten, so the earlier selection is cleared, and
            // foundValue ends as the last match.
            if (newValue is string)
            {
                string newName = (string)newValue;
                foreach (StaticMemberPickerValue picker in this.Items)
                {
                    picker.IsSelected = picker.Value.ToString() == newName;
                    if (picker.IsSelected)
                        foundValue = picker;
                }
            }
            else
            {
                foreach (StaticMemberPickerValue picker in this.Items)
                {
                    // Non-string values match by Equals, so, for example, two separately created
                    // but equal colors count as the same item.
                    picker.IsSelected = picker.Value.Equals(newValue);
                    if (picker.IsSelected)
                        foundValue = picker;
                }
            }

            if (foundValue != null)
            {
                // Besides updating ValueString, the matching container receives logical focus
                // within this control's focus scope.
                ValueString = foundValue.DisplayName;
                UIElement container = ItemContainerGenerator.ContainerFromItem(foundValue) as UIElement;
                if (container != null)
                    FocusManager.SetFocusedElement(this, container);
            }
        }

        private void _BindItems()
        {
            // Items are built once; later ClassType or MemberType changes leave an already filled
            // list untouched.
            if (this.HasItems)
                return;

            Type type = ClassType;
            Type memberType = MemberType;
            if (type == null && memberType != null && KnownClassTypes.ContainsKey(memberType))
                type = KnownClassTypes[memberType];
            if (type == null)
                return;

            PropertyInfo[] properties = type.GetProperties(BindingFlags);
            foreach (PropertyInfo property in properties)
            {
                // IsAssignableFrom admits derived property types; for example, with MemberType
                // Brush, a property typed SolidColorBrush is kept.
                if (memberType != null && !memberType.IsAssignableFrom(property.PropertyType)) continue;

                // The null target reads the property as static.
                object value = property.GetValue(null, null);
                // When two properties return equal values, only the first one becomes an item.
                if (_ValueExists(value))
                    continue;

                StaticMemberPickerValue smValue = new StaticMemberPickerValue { Value = value, Name = property.Name };
                // A DisplayNameAttribute on the property wins; otherwise the property name is
                // shown.
                DisplayNameAttribute displayName = property.GetCustomAttributes(typeof(DisplayNameAttribute), false).FirstOrDefault() as DisplayNameAttribute;
                if (displayName != null)
                    smValue.DisplayName = displayName.DisplayName;
                else
                    smValue.DisplayName = smValue.Name;

                // Preselects the item matching a Value that was set before binding, comparing by
                // Equals or by name string.
                if (smValue.Value.Equals(Value) || (Value is string && smValue.Value.ToString() == (string)Value))
                {
                    smValue.IsSelected = true;
                    ValueString = smValue.DisplayName;
                }
                // Subscribing here is what lets a user's selection flow back into Value.
                smValue.PropertyChanged += _MemberValuePropertyChanged;
                this.Items.Add(smValue);
            }
        }

        /// <summary>
        /// Linear scan over the existing items using Equals, so building n items costs O(n²)
        /// comparisons.
        /// </summary>
        private bool _ValueExists(object value)
        {
            foreach (StaticMemberPickerValue val in this.Items)
            {
                if (val.Value.Equals(value))
                    return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Only a change to selected pushes a value; deselection leaves Value as it is.
        /// </summary>
        private void _MemberValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                StaticMemberPickerValue value = (StaticMemberPickerValue)sender;
                if (value.IsSelected)
                    Value = value.Value;
            }
        }
    }
}
