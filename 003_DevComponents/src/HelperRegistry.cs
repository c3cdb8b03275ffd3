/*
 * Tracks per-element helper objects through weak references, so the registry alone doesn't keep a
 * helper alive. Register throws when an element already has a live helper, and FindHelper matches
 * elements with Equals while pruning dead references.
 */
using System;
using System.Collections.Generic;
using DevComponents.WPF.Controls;

internal class HelperRegistry<T>
{
   private List<WeakReference> _references;

   public void Register(IElementProvider<T> helper)
   {
      IElementProvider<T> existing = FindHelper(helper.Element);
      if (existing != null)
      {
         throw new InvalidOperationException("Helper for element already exists in the helpers collection.");
      }

      if (_references == null)
      {
         _references = new List<WeakReference>();
      }

      _references.Add(new WeakReference(helper));
   }

   public IElementProvider<T> FindHelper(T element)
   {
      if (_references == null)
      {
         return null;
      }

      // Walks backwards so that RemoveAt on a collected entry doesn't shift entries still to be
      // visited.
      for (int i = _references.Count - 1; i >= 0; i--)
      {
         WeakReference reference = _references[i];
         IElementProvider<T> helper = (IElementProvider<T>)reference.Target;
         if (helper != null)
         {
            if (helper.Element.Equals(element))
            {
               return helper;
            }
         }
         else
         {
            // drop references whose helpers have been collected
            _references.RemoveAt(i);
         }
      }

      return null;
   }
}
