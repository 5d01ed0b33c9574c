// Stand-in for the package Ookii.Dialogs.Wpf (not served here): a TaskDialog drawn as a plain
// WPF window, returning the button that was clicked (null when closed without a button).
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Ookii.Dialogs.Wpf;

public enum TaskDialogIcon
{
    Custom,
    Warning,
    Error,
    Information,
}

public enum ButtonType
{
    Custom,
    Close,
}

public enum TaskDialogButtonStyle
{
    Standard,
    CommandLinks,
}

public class TaskDialogButton
{
    public TaskDialogButton(ButtonType type)
    {
        ButtonType = type;
        // This stub fixes the caption of a Close button, whereas the library leaves a standard
        // Close button's caption to Windows, in the system's language.
        Text = type == ButtonType.Close ? "閉じる" : "";
    }

    public TaskDialogButton(string text)
    {
        ButtonType = ButtonType.Custom;
        Text = text;
    }

    public ButtonType ButtonType { get; }
    public string Text { get; set; }
}

public class TaskDialog
{
    public string WindowTitle { get; set; } = "";
    public TaskDialogIcon MainIcon { get; set; }
    public string MainInstruction { get; set; } = "";
    public string Content { get; set; } = "";
    public TaskDialogButtonStyle ButtonStyle { get; set; }
    public Collection<TaskDialogButton> Buttons { get; } = [];

    public TaskDialogButton? ShowDialog() => ShowDialog(null);

    public TaskDialogButton? ShowDialog(Window? owner)
    {
        TaskDialogButton? result = null;
        var window = new Window
        {
            Title = WindowTitle,
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            WindowStartupLocation = owner is null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
            Owner = owner,
            ShowInTaskbar = owner is null,
        };

        // This stub draws command links as ordinary buttons, stacked vertically and left-aligned,
        // rather than as the native command-link controls of the Windows task dialog.
        var commandLinks = ButtonStyle != TaskDialogButtonStyle.Standard;
        var buttons = new StackPanel
        {
            Orientation = commandLinks ? Orientation.Vertical : Orientation.Horizontal,
            HorizontalAlignment = commandLinks ? HorizontalAlignment.Stretch : HorizontalAlignment.Right,
            Margin = new Thickness(0, 12, 0, 0),
        };
        foreach (var button in Buttons)
        {
            var control = new Button
            {
                Content = new TextBlock { Text = button.Text, TextWrapping = TextWrapping.Wrap },
                MinWidth = 80,
                Margin = new Thickness(4),
                Padding = new Thickness(commandLinks ? 8 : 4, 4, commandLinks ? 8 : 4, 4),
                HorizontalContentAlignment = commandLinks ? HorizontalAlignment.Left : HorizontalAlignment.Center,
                IsCancel = button.ButtonType == ButtonType.Close,
            };
            control.Click += (_, _) =>
            {
                result = button;
                window.Close();
            };
            buttons.Children.Add(control);
        }

        var text = new StackPanel { MaxWidth = 480 };
        text.Children.Add(new TextBlock { Text = MainInstruction, FontSize = 16, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
        text.Children.Add(new TextBlock { Text = Content, TextWrapping = TextWrapping.Wrap });
        text.Children.Add(buttons);

        var body = new DockPanel { Margin = new Thickness(16) };
        if (CreateIcon() is { } icon)
        {
            DockPanel.SetDock(icon, Dock.Left);
            body.Children.Add(icon);
        }
        body.Children.Add(text);
        window.Content = body;

        window.ShowDialog();
        return result;
    }

    private System.Windows.Controls.Image? CreateIcon()
    {
        // Custom gives no icon in this stub, whereas the library shows the icon set in its
        // CustomMainIcon property, which this stub does not have.
        var icon = MainIcon switch
        {
            TaskDialogIcon.Warning => SystemIcons.Warning,
            TaskDialogIcon.Error => SystemIcons.Error,
            TaskDialogIcon.Information => SystemIcons.Information,
            _ => null,
        };
        if (icon is null)
            return null;

        return new System.Windows.Controls.Image
        {
            Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()),
            Width = 32,
            Height = 32,
            Margin = new Thickness(0, 0, 12, 0),
            VerticalAlignment = VerticalAlignment.Top,
        };
    }
}
