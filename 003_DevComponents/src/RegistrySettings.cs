/*
 * Persists designer state under a per-user registry key: plain and pinned recent files and places,
 * last page margins, window size, location and state, and arbitrary named strings. Every public
 * method opens its key through GetDesignerKey or GetMarginsKey. It reads or writes inside a try
 * whose catch swallows all errors, and closes the key in finally. Loaders return defaults, or
 * leave collections and ref arguments partly filled, when a value is missing or unreadable. Size
 * and location go through the invariant culture, while margins use the current culture.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

internal static class RegistrySettings
{
    /// <summary>
    /// Writes up to 10 paths as values named by prefix plus index, for example file0 to file9 or
    /// pinnedfile0 to pinnedfile9. It then clears the unused indices so the stored entries stay
    /// contiguous from 0.
    /// </summary>
    public static void SaveRecentFiles(ObservableCollection<RecentFileInfo> files, bool pinned)
    {
        RegistryKey key = GetDesignerKey();
        try
        {
            string prefix = "file";
            if (pinned)
            {
                prefix = "pinnedfile";
            }
            for (int i = 0; i < files.Count; i++)
            {
                // Entries beyond the tenth are not stored.
                if (i == 10)
                {
                    break;
                }
                key.SetValue(prefix + i.ToString(), files[i].FilePath, RegistryValueKind.String);
            }
            for (int i = files.Count; i < 10; i++)
            {
                // Writing a placeholder first guarantees the value exists, because DeleteValue
                // without a throwOnMissing flag throws when it does not. With 3 files, indices 3
                // to 9 are written and then removed.
                key.SetValue(prefix + i.ToString(), "Empty", RegistryValueKind.String);
                key.DeleteValue(prefix + i.ToString());
            }
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Dispose();
            }
        }
    }

    /// <summary>
    /// Appends to the caller's collection without clearing it, reading indices 0 to 9 in order.
    /// </summary>
    public static void LoadRecentFiles(ObservableCollection<RecentFileInfo> files, bool pinned)
    {
        RegistryKey key = GetDesignerKey();
        try
        {
            string prefix = "file";
            if (pinned)
            {
                prefix = "pinnedfile";
            }
            for (int i = 0; i < 10; i++)
            {
                string name = prefix + i.ToString();
                object value = key.GetValue(name);
                if (value == null)
                {
                    // The first missing index ends the list, matching the contiguous layout that
                    // SaveRecentFiles writes.
                    break;
                }
                string path = value.ToString();
                FileInfo info = new FileInfo(path);
                Image icon = DocumentManager.GetFileIcon(path);
                // An exception from the path or icon lookup stops loading at that entry and keeps
                // the entries already added.
                files.Add(new RecentFileInfo(info.Name, path, info.Directory.FullName, icon));
            }
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Dispose();
            }
        }
    }

    /// <summary>
    /// Same layout as SaveRecentFiles, with place or pinnedplace value names holding directory
    /// paths.
    /// </summary>
    public static void SaveRecentPlaces(ObservableCollection<RecentDirectory> places, bool pinned)
    {
        RegistryKey key = GetDesignerKey();
        try
        {
            string prefix = "place";
            if (pinned)
            {
                prefix = "pinnedplace";
            }
            for (int i = 0; i < places.Count; i++)
            {
                if (i == 10)
                {
                    break;
                }
                key.SetValue(prefix + i.ToString(), places[i].DirectoryPath, RegistryValueKind.String);
            }
            for (int i = places.Count; i < 10; i++)
            {
                key.SetValue(prefix + i.ToString(), "Empty", RegistryValueKind.String);
                key.DeleteValue(prefix + i.ToString());
            }
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Dispose();
            }
        }
    }

    /// <summary>
    /// Mirrors LoadRecentFiles for directories: it stops at the first missing index and appends to
    /// the existing collection.
    /// </summary>
    public static void LoadRecentPlaces(ObservableCollection<RecentDirectory> places, bool pinned)
    {
        RegistryKey key = GetDesignerKey();
        try
        {
            string prefix = "place";
            if (pinned)
            {
                prefix = "pinnedplace";
            }
            for (int i = 0; i < 10; i++)
            {
                string name = prefix + i.ToString();
                object value = key.GetValue(name);
                if (value == null)
                {
                    break;
                }
                string path = value.ToString();
                DirectoryInfo info = new DirectoryInfo(path);
                places.Add(new RecentDirectory(info.Name, info.FullName));
            }
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Dispose();
            }
        }
    }

    /// <summary>
    /// Opens Software under the current user, then the company, product and designer subkeys, all
    /// for writing, creating each level that is missing. Intermediate keys are closed in finally,
    /// and only the designer key is returned; the caller owns it and must close it. If anything
    /// throws, the result may be null, and the caller's first use of it then throws inside the
    /// caller's own try.
    /// </summary>
    private static RegistryKey GetDesignerKey()
    {
        RegistryKey software = null;
        RegistryKey company = null;
        RegistryKey product = null;
        RegistryKey designer = null;
        try
        {
            software = Registry.CurrentUser.OpenSubKey("Software", true);
            company = software.OpenSubKey("SOLDENIX inc.", true);
            if (company == null)
            {
                // The result of CreateSubKey is discarded and the key is reopened writable.
                software.CreateSubKey("SOLDENIX inc.");
                company = software.OpenSubKey("SOLDENIX inc.", true);
            }
            product = company.OpenSubKey("BelnoRex", true);
            if (product == null)
            {
                company.CreateSubKey("BelnoRex");
                product = company.OpenSubKey("BelnoRex", true);
            }
            designer = product.OpenSubKey("BelnoRexDesigner", true);
            if (designer == null)
            {
                product.CreateSubKey("BelnoRexDesigner");
                designer = product.OpenSubKey("BelnoRexDesigner", true);
            }
        }
        catch
        {
        }
        finally
        {
            if (product != null)
            {
                product.Close();
            }
            if (company != null)
            {
                company.Close();
            }
            if (software != null)
            {
                software.Close();
            }
        }
        return designer;
    }

    /// <summary>
    /// Returns the writable LastMargins subkey of the designer key, creating it if missing. The
    /// designer key is closed here, and the caller owns the returned key.
    /// </summary>
    private static RegistryKey GetMarginsKey()
    {
        RegistryKey designer = GetDesignerKey();
        RegistryKey margins = null;
        try
        {
            margins = designer.OpenSubKey("LastMargins", true);
            if (margins == null)
            {
                margins = designer.CreateSubKey("LastMargins");
            }
        }
        catch
        {
        }
        finally
        {
            if (designer != null)
            {
                designer.Close();
            }
        }
        return margins;
    }

    /// <summary>
    /// Each value is rounded to two decimals and stored as text formatted with the current culture;
    /// for example, a left margin of 0.7512 is stored as 0.75.
    /// </summary>
    public static void SaveLastMargins(Thickness margins, double header, double footer)
    {
        RegistryKey key = GetMarginsKey();
        try
        {
            key.SetValue("all", margins.ToString(), RegistryValueKind.String);
            key.SetValue("Left", Math.Round(margins.Left, 2).ToString(), RegistryValueKind.String);
            key.SetValue("Top", Math.Round(margins.Top, 2).ToString(), RegistryValueKind.String);
            key.SetValue("Right", Math.Round(margins.Right, 2).ToString(), RegistryValueKind.String);
            key.SetValue("Bottom", Math.Round(margins.Bottom, 2).ToString(), RegistryValueKind.String);
            key.SetValue("Header", Math.Round(header, 2).ToString(), RegistryValueKind.String);
            key.SetValue("Footer", Math.Round(footer, 2).ToString(), RegistryValueKind.String);
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
    }

    /// <summary>
    /// Missing values read as 0, and conversion uses the current culture, matching how
    /// SaveLastMargins wrote them. If one conversion throws, the fields assigned before it keep
    /// their new values and the rest keep what the caller passed.
    /// </summary>
    public static void LoadLastMargins(ref Thickness margins, ref double header, ref double footer)
    {
        RegistryKey key = GetMarginsKey();
        try
        {
            object value = key.GetValue("Left");
            margins.Left = value != null ? Convert.ToDouble(value) : 0d;
            value = key.GetValue("Top");
            margins.Top = value != null ? Convert.ToDouble(value) : 0d;
            value = key.GetValue("Right");
            margins.Right = value != null ? Convert.ToDouble(value) : 0d;
            value = key.GetValue("Bottom");
            margins.Bottom = value != null ? Convert.ToDouble(value) : 0d;
            value = key.GetValue("Header");
            header = value != null ? Convert.ToDouble(value) : 0d;
            value = key.GetValue("Footer");
            footer = value != null ? Convert.ToDouble(value) : 0d;
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
    }

    public static void SaveLastSize(Size size)
    {
        RegistryKey key = GetDesignerKey();
        try
        {
            // The invariant culture gives comma-separated width,height text such as 1014,720,
            // which LoadLastSize splits on the comma.
            key.SetValue("Size", size.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
    }

    /// <summary>
    /// Returns 1014 by 720 when no Size value exists. Parsing happens after the key is closed and
    /// outside the try, so a malformed stored value throws to the caller.
    /// </summary>
    public static Size LoadLastSize()
    {
        Size defaultSize = new Size(1014d, 720d);
        RegistryKey key = GetDesignerKey();
        object value = null;
        try
        {
            value = key.GetValue("Size");
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
        if (value != null)
        {
            string[] parts = value.ToString().Split(',', StringSplitOptions.None);
            double width = double.Parse(parts[0], CultureInfo.InvariantCulture);
            double height = double.Parse(parts[1], CultureInfo.InvariantCulture);
            return new Size(width, height);
        }
        return defaultSize;
    }

    public static void SaveLastLocation(Point location)
    {
        RegistryKey key = GetDesignerKey();
        try
        {
            // Stored as x,y text in the invariant culture, the format LoadLastLocation parses.
            key.SetValue("Location", location.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
    }

    /// <summary>
    /// Null means no Location value exists; otherwise the text is split and parsed as in
    /// LoadLastSize, outside the try.
    /// </summary>
    public static Point? LoadLastLocation()
    {
        RegistryKey key = GetDesignerKey();
        object value = null;
        try
        {
            value = key.GetValue("Location");
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
        if (value != null)
        {
            string[] parts = value.ToString().Split(',', StringSplitOptions.None);
            double x = double.Parse(parts[0], CultureInfo.InvariantCulture);
            double y = double.Parse(parts[1], CultureInfo.InvariantCulture);
            return new Point(x, y);
        }
        return null;
    }

    public static void SaveWindowState(WindowState state)
    {
        RegistryKey key = GetDesignerKey();
        try
        {
            // Stored by enum name, for example Maximized, so Enum.Parse can read it back.
            key.SetValue("WindowState", state.ToString(), RegistryValueKind.String);
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
    }

    public static WindowState LoadWindowState()
    {
        WindowState defaultState = WindowState.Normal;
        RegistryKey key = GetDesignerKey();
        object value = null;
        try
        {
            // GetValue returns the default enum when the value is missing, so that path also
            // yields Normal. An unparseable stored name makes Enum.Parse throw to the caller.
            value = key.GetValue("WindowState", defaultState);
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
        if (value != null)
        {
            return (WindowState)Enum.Parse(typeof(WindowState), value.ToString());
        }
        return defaultState;
    }

    /// <summary>
    /// Writes any named string straight into the designer key, which it shares with the window and
    /// recent-list values, so names like Size or file0 would overwrite those.
    /// </summary>
    public static void SaveSetting(string name, string value)
    {
        RegistryKey key = GetDesignerKey();
        try
        {
            key.SetValue(name, value, RegistryValueKind.String);
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
    }

    public static string LoadSetting(string name, string defaultValue = "")
    {
        RegistryKey key = GetDesignerKey();
        object value = null;
        try
        {
            // defaultValue comes back when the name is missing, and also when the key could not be
            // opened, since value then stays null.
            value = key.GetValue(name, defaultValue);
        }
        catch
        {
        }
        finally
        {
            if (key != null)
            {
                key.Close();
            }
        }
        if (value != null)
        {
            return value.ToString();
        }
        return defaultValue;
    }
}
