/*
 * Builds one combined PropertyDefinition for a single grid property by folding matching entries of
 * this collection into a new, empty definition. Both builders run four passes in a fixed order: by
 * property name, by property type or owner type, by category, and finally entries that target
 * nothing. Each pass walks the collection from last to first. Merge fills only values still unset
 * on the result, so the first entry merged wins: earlier passes beat later ones, and later
 * collection items beat earlier ones. Validation rules are the exception, since they pile up from
 * every match.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// A collection of <see cref="PropertyDefinition"/> items.
	/// </summary>
	public class PropertyDefinitionCollection : ObservableCollection<PropertyDefinition>
	{
		/// <summary>
		/// The dependency property descriptor found for the property is used only by the type pass,
		/// to compare owner types.
		/// </summary>
		internal PropertyDefinition CreateFromDescriptor(PropertyDescriptor property, Type typeofObject)
		{
			PropertyDefinition definition = new PropertyDefinition();

			GetSumWithTargetPropertyNameMatch(property.Name, typeofObject, definition);
			GetSumWithTargetPropertyTypeMatch(property.PropertyType, typeofObject, definition, DependencyPropertyDescriptor.FromProperty(property));
			GetSumWithCategoryMatch(property.Category, typeofObject, definition);
			GetSumWithNothingAssigned(typeofObject, definition);

			return definition;
		}

		internal PropertyDefinition CreateForGridProperty(PropertyDefinition baseDefinition, PropertyGridProperty property)
		{
			PropertyDefinition definition = new PropertyDefinition();
			// The base definition is merged before any pass, so every value it already sets takes
			// priority over all collection entries.
			if (baseDefinition != null)
				Merge(definition, baseDefinition);

			// With no target object this stays null, so every entry limited to a
			// SelectedObjectType is skipped in all passes.
			Type typeofObject = property.Target != null ? property.Target.GetType() : null;
			GetSumWithTargetPropertyNameMatch(property.Name, typeofObject, definition);

			DependencyPropertyDescriptor dpDescriptor = property.Target != null ? DependencyPropertyDescriptor.FromName(property.Name, property.Target.GetType(), property.Target.GetType()) : null;

			// Without a property type the type and owner-type pass is skipped entirely.
			if (property.PropertyType != null)
				GetSumWithTargetPropertyTypeMatch(property.PropertyType, typeofObject, definition, dpDescriptor);
			GetSumWithCategoryMatch(property.Category, typeofObject, definition);
			GetSumWithNothingAssigned(typeofObject, definition);

			return definition;
		}

		private void GetSumWithTargetPropertyNameMatch(string propertyName, Type typeofObject, PropertyDefinition definition)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				// do not iterate if type is not assigned, sum it up
				PropertyDefinition entry = this[i];
				// An entry with no SelectedObjectType applies to every object; otherwise the
				// target's type must be that type or derive from it.
				if (entry.SelectedObjectType != null && (typeofObject == null || !entry.SelectedObjectType.IsAssignableFrom(typeofObject)))
					continue;

				if (entry.TargetPropertyName == propertyName)
					Merge(definition, entry);
			}
		}

		private void GetSumWithTargetPropertyTypeMatch(Type propertyType, Type typeofObject, PropertyDefinition definition, DependencyPropertyDescriptor dpDescriptor)
		{
			List<PropertyDefinition> definitionsToMerge = new List<PropertyDefinition>();
			for (int i = Count - 1; i >= 0; i--)
			{
				PropertyDefinition entry = this[i];

				// do not iterate if type is not assigned, sum it up
				if (entry.SelectedObjectType != null && (typeofObject == null || !entry.SelectedObjectType.IsAssignableFrom(typeofObject)))
					continue;

				// The property's type must be the entry's TargetPropertyType or derive from it.
				if (entry.TargetPropertyType != null && entry.TargetPropertyType.IsAssignableFrom(propertyType))
				{
					// When the entry also names an owner type, it applies only to a dependency
					// property whose owner is that type or a subclass; a plain property without a
					// descriptor never matches it.
					bool canCompare = false; // Need to make sure we compare same dependency property of some 3 level deep type.
					if (entry.TargetPropertyOwnerType != null)
					{
						if (dpDescriptor != null && entry.TargetPropertyOwnerType.IsAssignableFrom(dpDescriptor.DependencyProperty.OwnerType))
							canCompare = true;
					}
					else
						canCompare = true;

					if (canCompare)
					{
						// when the type match is on most base type, default definition, we want to make sure that its the definition we add 1st
						for (int j = definitionsToMerge.Count - 1; j >= 0; j--)
						{
							PropertyDefinition comparer = definitionsToMerge[j];
							// Puts a more specific entry ahead of a broader one so it merges first
							// and wins. For example, with an Object entry already listed, a String
							// entry finds Object assignable from String and is inserted before it,
							// giving String, then Object. A listed entry with no
							// TargetPropertyType also yields its place.
							if (comparer.TargetPropertyType == null || comparer.TargetPropertyType != entry.TargetPropertyType && comparer.TargetPropertyType.IsAssignableFrom(entry.TargetPropertyType))
							{
								definitionsToMerge.Insert(j, entry);
								break;
							}
						}

						// If no broader entry was found, the new one goes to the end.
						if (!definitionsToMerge.Contains(entry))
							definitionsToMerge.Add(entry);
					}
				}
				else if (entry.TargetPropertyOwnerType != null && dpDescriptor != null && entry.TargetPropertyOwnerType.IsAssignableFrom(dpDescriptor.DependencyProperty.OwnerType))
					definitionsToMerge.Add(entry);
			}

			// Merge order is list order, so entries nearer the front of the list take precedence.
			foreach (PropertyDefinition a in definitionsToMerge)
				Merge(definition, a);
		}

		private void GetSumWithCategoryMatch(string category, Type typeofObject, PropertyDefinition definition)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				// do not iterate if type is not assigned, sum it up
				PropertyDefinition entry = this[i];
				if (entry.SelectedObjectType != null && (typeofObject == null || !entry.SelectedObjectType.IsAssignableFrom(typeofObject)))
					continue;

				// Do not want to add entries that are setup to match more than one category so we check TargetPropertyName and TargetPropertyType
				if (entry.TargetPropertyName == null && entry.TargetPropertyType == null && entry.TargetCategory != null)
				{
					bool eligibleForMergine = false;
					// A category override set by an earlier pass replaces the property's own
					// category when matching.
					if (definition.CategoryOverride != null)
					{
						if (entry.TargetCategory == definition.CategoryOverride)
							eligibleForMergine = true;
					}
					else if (entry.TargetCategory == category)
						eligibleForMergine = true;

					if (eligibleForMergine)
						Merge(definition, entry);
				}
			}
		}

		private void GetSumWithNothingAssigned(Type typeofObject, PropertyDefinition definition)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				// do not iterate if type is not assigned, sum it up
				PropertyDefinition entry = this[i];
				if (entry.SelectedObjectType != null && (typeofObject == null || !entry.SelectedObjectType.IsAssignableFrom(typeofObject)))
					continue;

				// Only entries with no target of any kind are catch-all defaults, and they run
				// last so they fill only what is still unset.
				if (entry.TargetCategory == null && entry.TargetPropertyName == null && entry.TargetPropertyType == null && entry.TargetPropertyOwnerType == null && entry.PropertyGridPropertyType == null)
					Merge(definition, entry);
			}
		}

		/// <summary>
		/// Fills each unset value on a from b; values already set on a are kept.
		/// </summary>
		private static void Merge(PropertyDefinition a, PropertyDefinition b)
		{
			if (a.PropertyGridPropertyType == null && b.PropertyGridPropertyType != null)
				a.PropertyGridPropertyType = b.PropertyGridPropertyType;

			Merge(a, b, PropertyDefinition.CategorySortStringOverrideProperty);
			Merge(a, b, PropertyDefinition.SortStringOverrideProperty);
			Merge(a, b, PropertyDefinition.DisplayNameOverrideProperty);
			Merge(a, b, PropertyDefinition.CategoryOverrideProperty);
			Merge(a, b, PropertyDefinition.DescriptionOverrideProperty);
			Merge(a, b, PropertyDefinition.ShowPropertyOverrideProperty);
			Merge(a, b, PropertyDefinition.EditorStyleProperty);
			Merge(a, b, PropertyDefinition.PropertyGridItemStyleProperty);
			Merge(a, b, PropertyDefinition.ValidationErrorTemplateProperty);
			Merge(a, b, PropertyDefinition.TypeConverterOverrideProperty);
			Merge(a, b, PropertyDefinition.AllowResetOverrideProperty);
			Merge(a, b, PropertyDefinition.ShowSubPropertiesOverrideProperty);
			Merge(a, b, PropertyDefinition.MaxSubPropertyLevelOverrideProperty);
			Merge(a, b, PropertyDefinition.EditorDescriptorOverrideProperty);

			// Add rest of the validation rules
			if (b.HasValidationRules)
			{
				// Rules are added rather than replaced, so the result carries the rules of every
				// matched entry.
				foreach (ValidationRule rule in b.ValidationRules)
					a.ValidationRules.Add(rule);
			}
		}

		private static void Merge(PropertyDefinition a, PropertyDefinition b, DependencyProperty property)
		{
			// The value is bound one-way from b rather than set directly, and only when a has no
			// value yet and b has one.
			if (DependencyExtensions.IsUnsetValue(property, a, true) && !DependencyExtensions.IsUnsetValue(property, b, true))
				BindingExtension.Bind(a, property, b, property, BindingMode.OneWay, null, null, UpdateSourceTrigger.Default, false, false, false, null);
		}

	}
}
