using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// An element which is used to associate metadata with auto-generated properties in the SelectedObject
	/// </summary>
	public class PropertyDefinition : FrameworkContentElement
	{
		public PropertyDefinition()
		{
		}

		public event DependencyPropertyChangedEventHandler PropertyChanged;

	    #region DependencyProperties

		/// <summary>
		/// Identifies the AllowResetOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty AllowResetOverrideProperty =
			DependencyProperty.Register("AllowResetOverride", typeof(bool?), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the CategoryOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty CategoryOverrideProperty =
		    DependencyProperty.Register("CategoryOverride", typeof(string), typeof(PropertyDefinition));

		/// <summary>
		/// Identifies the CategorySortStringOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty CategorySortStringOverrideProperty =
			DependencyProperty.Register("CategorySortStringOverride", typeof(string), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the DescriptionOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty DescriptionOverrideProperty =
			DependencyProperty.Register("DescriptionOverride", typeof(string), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the DisplayNameOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty DisplayNameOverrideProperty =
		    DependencyProperty.Register("DisplayNameOverride", typeof(string), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the EditorDescriptorOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty EditorDescriptorOverrideProperty =
		    DependencyProperty.Register("EditorDescriptorOverride", typeof(EditorDescriptor), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the EditorStyle DependencyProperty
		/// </summary>
		public static readonly DependencyProperty EditorStyleProperty =
			DependencyProperty.Register("EditorStyle", typeof(Style), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the MaxSubPropertyLevelOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty MaxSubPropertyLevelOverrideProperty =
			DependencyProperty.Register("MaxSubPropertyLevelOverride", typeof(int), typeof(PropertyDefinition), new PropertyMetadata(0));

		/// <summary>
		/// Identifies the PropertyGridItemStyle DependencyProperty
		/// </summary>
		public static readonly DependencyProperty PropertyGridItemStyleProperty =
			DependencyProperty.Register("PropertyGridItemStyle", typeof(Style), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ShowPropertyOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty ShowPropertyOverrideProperty =
			DependencyProperty.Register("ShowPropertyOverride", typeof(bool?), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ShowSubPropertiesOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty ShowSubPropertiesOverrideProperty =
			DependencyProperty.Register("ShowSubPropertiesOverride", typeof(bool?), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the SortStringOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty SortStringOverrideProperty =
			DependencyProperty.Register("SortStringOverride", typeof(string), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TypeConverterOverride DependencyProperty
		/// </summary>
		public static readonly DependencyProperty TypeConverterOverrideProperty =
			DependencyProperty.Register("TypeConverterOverride", typeof(TypeConverter), typeof(PropertyDefinition), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ValidationErrorTemplate DependencyProperty
		/// </summary>
		public static readonly DependencyProperty ValidationErrorTemplateProperty =
			DependencyProperty.Register("ValidationErrorTemplate", typeof(ControlTemplate), typeof(PropertyDefinition), new PropertyMetadata(null));

	    #endregion

        #region private members

	    private Type _PropertyGridPropertyType;
        private Type _SelectedObjectType;
        private string _TargetCategory;
        private string _TargetPropertyName;
        private Type _TargetPropertyType;
        private Type _TargetPropertyOwnerType;
        private List<ValidationRule> _ValidationRules;

	    #endregion

        /// <summary>
		/// Gets or sets the type of PropertyGridProperty within the containing PropertyGrid that this definition applies to
		/// </summary>
		[Browsable(false)]
		public Type PropertyGridPropertyType
		{
			get { return _PropertyGridPropertyType; }
			set { _PropertyGridPropertyType = value; }
		}

		/// <summary>
		/// Gets or sets the type of SelectedObject within the containing PropertyGrid that this definition applies to
		/// </summary>
		[Browsable(false)]
		public Type SelectedObjectType
		{
			get { return _SelectedObjectType; }
			set { _SelectedObjectType = value; }
		}

		/// <summary>
		/// Gets or sets the name of the Category to apply this property to
		/// </summary>
		public string TargetCategory
		{
			get { return _TargetCategory; }
			set { _TargetCategory = value; }
		}

		/// <summary>
		/// Gets or sets the name of the Property within the SelectedObject that this definition applies to
		/// </summary>
		public string TargetPropertyName
		{
			get { return _TargetPropertyName; }
			set { _TargetPropertyName = value; }
		}

		/// <summary>
		/// Gets or sets the type of property within the containing PropertyGrid that this definition applies to
		/// </summary>
		[Browsable(false)]
		public Type TargetPropertyType
		{
			get { return _TargetPropertyType; }
			set { _TargetPropertyType = value; }
		}

		/// <summary>
		/// Gets or sets the type of property within the containing PropertyGrid that this definition applies to
		/// </summary>
		[Browsable(false)]
		public Type TargetPropertyOwnerType
		{
			get { return _TargetPropertyOwnerType; }
			set { _TargetPropertyOwnerType = value; }
		}

		/// <summary>
		/// Gets whether this PropertyDefinition has ValidationRules
		/// </summary>
		public bool HasValidationRules { get { return _ValidationRules != null; } }

		/// <summary>
		/// Gets or sets the ValidationRules for this property editor
		/// </summary>
		/// <remarks>
		/// ValidationRules can be as general or as specific as needed.  Specific properties can have specialized
		/// ValidationRules, or PropertyDefinitions can be associated with more generic properties based on their
		/// Type or Category.
		/// </remarks>
		public List<ValidationRule> ValidationRules
		{
			get
			{
				if (_ValidationRules == null)
				{
					// Created on first access, so reading the list makes HasValidationRules true
					// even if no rules are added.
					_ValidationRules = new List<ValidationRule>();
				}
				return _ValidationRules;
			}
		}

	    /// <summary>
       /// Gets or sets whether the property should allow reset of values to their default value
       /// </summary>
       /// <remarks>When this value is set to either true or false it will override the underlying properties
       /// AllowResetAttribute.AllowReset value</remarks>
       public bool? AllowResetOverride
       {
           get { return (bool?)this.GetValue(AllowResetOverrideProperty); }
           set { this.SetValue(AllowResetOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the CategoryOverride to assign to the auto-generated PropertyGridPropertyCategory
       /// </summary>
       public string CategoryOverride
       {
           get { return (string)this.GetValue(CategoryOverrideProperty); }
           set { this.SetValue(CategoryOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the CategorySortStringOverride to assign to the auto-generated PropertyGridPropertyCategory
       /// </summary>
       /// <remarks>This is the key by which categories are sorted when PropertyGrid.SortPropertiesAlphabetically is false</remarks>
       public string CategorySortStringOverride
       {
          get { return (string)this.GetValue(CategorySortStringOverrideProperty); }
          set { this.SetValue(CategorySortStringOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the DescriptionOverride to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public string DescriptionOverride
       {
           get { return (string)this.GetValue(DescriptionOverrideProperty); }
           set { this.SetValue(DescriptionOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the DisplayNameOverride to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public string DisplayNameOverride
       {
           get { return (string)this.GetValue(DisplayNameOverrideProperty); }
           set { this.SetValue(DisplayNameOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the EditorDescriptorOverride to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public EditorDescriptor EditorDescriptorOverride
       {
           get { return (EditorDescriptor)this.GetValue(EditorDescriptorOverrideProperty); }
           set { this.SetValue(EditorDescriptorOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the EditorStyle to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public Style EditorStyle
       {
           get { return (Style)GetValue(EditorStyleProperty); }
           set { SetValue(EditorStyleProperty, value); }
       }

       /// <summary>
       /// Gets or sets the MaxSubPropertyLevelOverride to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public int MaxSubPropertyLevelOverride
       {
           get { return (int)this.GetValue(MaxSubPropertyLevelOverrideProperty); }
           set { this.SetValue(MaxSubPropertyLevelOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the PropertyGridItemStyle to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public Style PropertyGridItemStyle
       {
           get { return (Style)GetValue(PropertyGridItemStyleProperty); }
           set { SetValue(PropertyGridItemStyleProperty, value); }
       }

       /// <summary>
       /// Gets or sets the ShowPropertyOverride to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public bool? ShowPropertyOverride
       {
           get { return (bool?)this.GetValue(ShowPropertyOverrideProperty); }
           set { this.SetValue(ShowPropertyOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the ShowSubPropertiesOverride to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public bool? ShowSubPropertiesOverride
       {
           get { return (bool?)this.GetValue(ShowSubPropertiesOverrideProperty); }
           set { this.SetValue(ShowSubPropertiesOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the SortStringOverride to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public string SortStringOverride
       {
           get { return (string)this.GetValue(SortStringOverrideProperty); }
           set { this.SetValue(SortStringOverrideProperty, value); }
       }

       /// <summary>
       /// Gets or sets the TypeConverterOverride to assign to the auto-generated PropertyGridProperty
       /// </summary>
       public TypeConverter TypeConverterOverride
       {
           get { return (TypeConverter)this.GetValue(TypeConverterOverrideProperty); }
           set { this.SetValue(TypeConverterOverrideProperty, value); }
       }

       public ControlTemplate ValidationErrorTemplate
       {
          get { return (ControlTemplate)GetValue(ValidationErrorTemplateProperty); }
          set { SetValue(ValidationErrorTemplateProperty, value); }
       }

	   /// <summary>
	   /// Raises PropertyChanged when a dependency property of this definition has changed
	   /// </summary>
	    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			// Calling the base first keeps the usual dependency-property change handling ahead of
			// this class's listeners.
			base.OnPropertyChanged(e);

			// The handler is copied to a local before the null check, so an unsubscribe between
			// the check and the call cannot cause a null reference.
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, e);
		}
	}
}
