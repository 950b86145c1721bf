/*
 * Builds a labelled text box in code: a TextBlock shows Description and a TextBox is two-way bound
 * to Text, updating on each keystroke. A touch or mouse release opens the host's on-screen
 * keyboard through ViewManager, titled with Description, and writes the entered value back to
 * Text. Every Text change is also raised as PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Controls;

/// <summary>Поле ввода с подписью; по касанию — экранная клавиатура iiko.</summary>
/// <remarks>INotifyPropertyChanged для Text: без ReactiveUI.WPF привязки ReactiveUI не видят изменений DependencyProperty.</remarks>
public class TouchInputWithDescription : UserControl, INotifyPropertyChanged
{
    /// <summary>
    /// The change callback raises PropertyChanged for each Text change, whatever its source. Text
    /// binds two-way by default, so outside bindings receive edits.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string),
        typeof(TouchInputWithDescription), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, _) => ((TouchInputWithDescription)d).PropertyChanged?.Invoke(d, new PropertyChangedEventArgs(nameof(Text)))));

    public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string),
        typeof(TouchInputWithDescription), new PropertyMetadata(string.Empty));

    public TouchInputWithDescription()
    {
        var label = new TextBlock();
        label.SetBinding(TextBlock.TextProperty, new Binding(nameof(Description)) { Source = this });
        var box = new TextBox();
        box.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        Content = new StackPanel { Children = { label, box } };

        // Marking the touch handled stops further processing of that touch event.
        PreviewTouchUp += (_, e) => { ShowKeyboard(); e.Handled = true; };
        // Mouse events promoted from touch or stylus carry a StylusDevice, so skipping them keeps
        // one tap from opening the keyboard twice.
        PreviewMouseUp += (_, e) => { if (e.StylusDevice == null) ShowKeyboard(); }; // не касание
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>Подпись и заголовок клавиатуры.</summary>
    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    /// <summary>
    /// The owner must set this; while it is null, taps open nothing.
    /// </summary>
    public IViewManager ViewManager { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    private void ShowKeyboard()
    {
        // Only a non-null answer from the keyboard replaces Text.
        var answer = ViewManager?.ShowKeyboard(Description ?? string.Empty, Text);
        if (answer != null)
            Text = answer;
    }
}
