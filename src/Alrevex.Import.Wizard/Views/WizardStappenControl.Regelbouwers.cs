/*
 * Builds in code the row templates for the wizard's lists, one builder per row kind. Each builder
 * returns a fresh control tree whose bindings resolve by name against the list item set as its
 * DataContext. Shared wording, such as watermarks and hints, is read from the enclosing
 * UserControl's DataContext instead.
 */
using System.Diagnostics.CodeAnalysis;
using Alrevex.Import.Doel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;

namespace Alrevex.Import.Wizard.Views;

public sealed partial class WizardStappenControl : UserControl
{
    /// <summary>
    /// One date-order choice: a radio button bound to the item's Label and IsGekozen, with its
    /// example text beneath it.
    /// </summary>
    private static Control BouwDatumvolgordeOptie()
    {
        var paneel = new StackPanel
        {
            Spacing = 2,
            Margin = new Thickness(0, 4, 0, 4)
        };

        // The shared GroupName makes the options mutually exclusive, so checking one option clears
        // the others.
        var keuze = new RadioButton { GroupName = "datumvolgorde" };
        keuze.Bind(ContentControl.ContentProperty, new Binding("Label"));
        keuze.Bind(ToggleButton.IsCheckedProperty, new Binding("IsGekozen"));
        paneel.Children.Add(keuze);

        var uitleg = new TextBlock();
        uitleg.Classes.Add("uitleg");
        uitleg.Bind(TextBlock.TextProperty, new Binding("Voorbeeld"));
        // The left margin of 26 indents the example so it sits under the option rather than level
        // with the radio circle.
        uitleg.Margin = new Thickness(26, 0, 0, 0);
        uitleg.TextWrapping = TextWrapping.Wrap;
        paneel.Children.Add(uitleg);

        return paneel;
    }

    private static Control BouwTekstRegel()
    {
        var regel = new TextBlock();
        // A path-less Binding binds to the DataContext itself, so each item is shown as its own
        // text.
        regel.Bind(TextBlock.TextProperty, new Binding());
        regel.TextWrapping = TextWrapping.Wrap;
        regel.Padding = new Thickness(0, 3, 0, 3);
        return regel;
    }

    private static Control BouwIngesprongenRegel()
    {
        var regel = new TextBlock();
        regel.Bind(TextBlock.TextProperty, new Binding("Tekst"));
        // The margin comes from the item, so each line carries its own indentation.
        regel.Bind(Layoutable.MarginProperty, new Binding("Inspringing"));
        regel.Padding = new Thickness(0, 3, 0, 3);
        return regel;
    }

    private static Control BouwLijstRegel()
    {
        var regel = new TextBlock();
        regel.Bind(TextBlock.TextProperty, new Binding());
        regel.TextWrapping = TextWrapping.Wrap;
        regel.Padding = new Thickness(0, 3, 0, 3);
        return regel;
    }

    private static Control BouwPincodeRegel()
    {
        // The name column takes the remaining width, and the entry column is fixed at 160. The
        // second row holds only the hint under the entry box.
        var raster = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,160"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            Margin = new Thickness(12, 4, 12, 4)
        };

        var label = new TextBlock();
        Grid.SetRow(label, 0);
        Grid.SetColumn(label, 0);
        label.Bind(TextBlock.TextProperty, new Binding("Naam"));
        label.VerticalAlignment = VerticalAlignment.Center;
        label.TextWrapping = TextWrapping.Wrap;
        raster.Children.Add(label);

        var invoer = new TextBox();
        Grid.SetRow(invoer, 0);
        Grid.SetColumn(invoer, 1);
        invoer.Bind(TextBox.TextProperty, new Binding("Pincode"));
        // Typing is capped at PincodeLengte characters.
        invoer.MaxLength = PincodeHasher.PincodeLengte;
        invoer.PasswordChar = '●';
        // The row's DataContext is the item, so FindAncestor climbs to the enclosing UserControl
        // to reach the shared Teksten.
        invoer.Bind(TextBox.WatermarkProperty, new Binding("DataContext.Teksten.PincodeWatermerk")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) }
        });
        raster.Children.Add(invoer);

        var uitleg = new TextBlock();
        Grid.SetRow(uitleg, 1);
        Grid.SetColumn(uitleg, 1);
        // The hint shows only while the item reports IsOnvolledig as true.
        uitleg.Bind(Visual.IsVisibleProperty, new Binding("IsOnvolledig"));
        uitleg.Classes.Add("uitleg");
        uitleg.Margin = new Thickness(0, 4, 0, 0);
        uitleg.Bind(TextBlock.TextProperty, new Binding("DataContext.Teksten.PincodeOnvolledig")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) }
        });
        raster.Children.Add(uitleg);

        return raster;
    }
}
