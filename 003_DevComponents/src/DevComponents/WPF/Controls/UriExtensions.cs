/*
 * Builds pack URIs for resource files compiled into the assembly holding UriExtensions, caching
 * that assembly's short name after first use.
 */
using System;
using System.Reflection;
using System.Windows;

namespace DevComponents.WPF.Controls
{
  public static class UriExtensions
  {
    static string _appBase;

    public static Uri MakePackUri( this string relativeFile )
    {
      string uriString = "pack://application:,,,/" + _executingAssemblyShortName + ";component/" + relativeFile;
      return new Uri( uriString );
    }

    #region Private Methods
    // The short name of the assembly containing this class
    static string _executingAssemblyShortName
    {
      get
      {
        if (_appBase == null)
        {
          Assembly assembly = typeof(UriExtensions).Assembly;
          // The display name begins with the simple name, so the text before the first comma is
          // kept.
          _appBase = assembly.ToString().Split( ',' )[0];
        }
        return _appBase;
      }
    }
    #endregion
  }
}
