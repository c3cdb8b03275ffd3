/*
 * An observable list of objects, plus a shared read-only Empty that wraps an
 * EmptyObservableCollection.
 */
using System;
using System.Collections.ObjectModel;

internal class ObjectCollection : System.Collections.ObjectModel.ObservableCollection<Object>
{

    public ObjectCollection()
    {

    }

    public static readonly ReadOnlyObservableCollection<Object> Empty
        = new ReadOnlyObservableCollection<Object>(new EmptyObservableCollection());

}
