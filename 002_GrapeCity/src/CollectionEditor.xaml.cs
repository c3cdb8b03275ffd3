/*
 * Wraps any object so that a property grid lists only the browsable properties of its type, and
 * every read, write, reset and serialize check goes through to the wrapped object. The property
 * list is built on first request and cached until a different object is assigned. The nested
 * descriptor works whether the grid passes it the wrapper or the bare object, because it unwraps
 * the wrapper first. The wrapper reports no events, attributes, converter, editor or default
 * member, so the grid shows properties alone.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;

/// <summary>
/// The wrapped object is the single piece of state; WrappedProperties is derived from it and
/// rebuilt whenever it changes.
/// </summary>
internal class ContentTypeDescriptor : ICustomTypeDescriptor
{
    public ContentTypeDescriptor(object t)
    {
        this.SetContent(t);
    }

    public void UpdateContent(object value)
    {
        this.SetContent(value);
    }

    private object content;

    internal object Content
    {
        get { return this.content; }
    }

    /// <summary>
    /// The check is by reference, so passing the same instance again keeps the cached descriptors.
    /// Clearing wrappedProperties makes the next GetProperties call build the list again from the
    /// new object's type.
    /// </summary>
    protected virtual void SetContent(object value)
    {
        if (this.content != value)
        {
            this.content = value;
            this.wrappedProperties = null;
        }
    }

    private PropertyDescriptorCollection wrappedProperties;

    private PropertyDescriptorCollection WrappedProperties
    {
        get
        {
            // When there is no content the cache still becomes an empty collection rather than
            // staying null, so callers never receive null.
            if (this.wrappedProperties == null)
            {
                Attribute[] attributes = new Attribute[]
                {
                    new BrowsableAttribute(true)
                };

                List<PropertyDescriptor> list = new List<PropertyDescriptor>();
                object content = this.Content;
                if (content != null)
                {
                    // Properties come from the runtime type's metadata, filtered to those marked
                    // browsable. Each one is wrapped so that it accepts the wrapper as its
                    // component.
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(content.GetType(), attributes);
                    foreach (var val in properties)
                    {
                        list.Add(new ContentTypeDescriptor.WrappedPropertyDescriptor(val as PropertyDescriptor));
                    }
                }
                this.wrappedProperties = new PropertyDescriptorCollection(list.ToArray());
            }
            return this.wrappedProperties;
        }
    }

    /// <summary>
    /// Forwards every member to the inner descriptor. Each component-taking member first swaps a
    /// ContentTypeDescriptor for its Content, so the grid can hand over the wrapper it holds, while
    /// any other object passes through unchanged.
    /// </summary>
    class WrappedPropertyDescriptor : PropertyDescriptor
    {
        PropertyDescriptor innerProperty;
        public WrappedPropertyDescriptor(PropertyDescriptor property)
            : base(property.Name, property == null ? null : property.Attributes.OfType<Attribute>().ToArray())
        {
            this.innerProperty = property;
        }

        public override bool CanResetValue(object component)
        {
            ContentTypeDescriptor container = component as ContentTypeDescriptor;

            if (container != null)
                component = container.Content;
            return this.innerProperty.CanResetValue(component);
        }
        public override Type ComponentType
        {
            get
            {
                return this.innerProperty.ComponentType;
            }
        }

        public override object GetValue(object component)
        {
            ContentTypeDescriptor container = component as ContentTypeDescriptor;

            if (container != null)
            {
                component = container.Content;
            }
            return this.innerProperty.GetValue(component);
        }

        public override bool IsReadOnly
        {
            get
            {
                return this.innerProperty.IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return this.innerProperty.PropertyType;
            }
        }

        public override void ResetValue(object component)
        {
            ContentTypeDescriptor container = component as ContentTypeDescriptor;
            if (container != null)
                component = container.Content;

            this.innerProperty.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            // DependencyProperty.UnsetValue is passed on as null, so the inner property never
            // receives the WPF sentinel object.
            if (object.Equals(value, DependencyProperty.UnsetValue))
                value = null;

            ContentTypeDescriptor container = component as ContentTypeDescriptor;
            if (container != null)
            {
                component = container.Content;
            }
            this.innerProperty.SetValue(component, value);

        }

        public override bool ShouldSerializeValue(object component)
        {
            ContentTypeDescriptor container = component as ContentTypeDescriptor;
            if (container != null)
                component = container.Content;
            return this.innerProperty.ShouldSerializeValue(component);
        }
    }

    /// <summary>
    /// An empty collection, not null, so consumers can enumerate it without a check.
    /// </summary>
    public AttributeCollection GetAttributes()
    {
        return new AttributeCollection(new Attribute[] { });
    }

    public string GetClassName()
    {
        if (this.Content != null)
        {
            return this.Content.GetType().Name;
        }

        return String.Empty;
    }

    public string GetComponentName()
    {
        return String.Empty;
    }

    public TypeConverter GetConverter()
    {
        return null;
    }

    public EventDescriptor GetDefaultEvent()
    {
        return null;
    }

    public PropertyDescriptor GetDefaultProperty()
    {
        return null;
    }

    public object GetEditor(Type editorBaseType)
    {
        return null;
    }

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
        return new EventDescriptorCollection(new EventDescriptor[] { });
    }

    public EventDescriptorCollection GetEvents()
    {
        return new EventDescriptorCollection(new EventDescriptor[] { });
    }

    /// <summary>
    /// The attribute filter is ignored. The browsable set built in WrappedProperties is returned
    /// whatever is asked.
    /// </summary>
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        return this.GetProperties();
    }

    public PropertyDescriptorCollection GetProperties()
    {
        return this.WrappedProperties;
    }

    /// <summary>
    /// Reports the wrapped object, not the wrapper, as owner of every property.
    /// </summary>
    public object GetPropertyOwner(PropertyDescriptor pd)
    {
        return this.Content;
    }
}
