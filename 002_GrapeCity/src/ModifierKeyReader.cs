/*
 * Reads the WPF keyboard modifier state at call time, masking Keyboard.Modifiers so that Ctrl or
 * Shift counts as down even when other modifiers are held.
 */
using System.Windows;
using System.Windows.Input;

internal static class ModifierKeyReader
{
    public static void ReadControlKey(out bool ctrlDown)
    {
        ctrlDown = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
    }

    public static void ReadControlAndShiftKeys(out bool ctrlDown, out bool shiftDown)
    {
        ctrlDown = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        shiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
    }
}
