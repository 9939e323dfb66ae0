/*
 * Builds two list-row cells in code, each a ViewCell holding a two-row Grid with a bound label
 * above a thin light-gray divider. The vehicle row joins four bound values into coloured text
 * spans separated by black " - " text, while the content row binds a single plain label. Each call
 * to a LoadDataTemplate method creates a fresh set of controls.
 */
namespace myvehicles.CustomViews
{
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
public partial class TaoMoi_ChiTieuView : ContentView
{
private sealed class XeTemplate
{
internal object LoadDataTemplate ()
{
RowDefinition contentRow;
RowDefinition dividerRow;
Label label;
var parentView = new ViewCell ();
// The star row takes all height left over, while the "1" row below fixes the divider at one unit.
contentRow = new RowDefinition {Height = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("*")};
dividerRow = new RowDefinition {Height = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("1")};
// Spans 0, 2, 4 and 6 start with no text and receive bindings below, and the odd spans are fixed
// separators; the bindings find their spans by index, so reordering spans would misplace values.
label = new Label {VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"), FontSize = 15, FormattedText = new FormattedString {Spans = {new Span {TextColor = Color.FromRgba ((double)0 / 255, (double)95 / 255, (double)89 / 255, (double)1)}, new Span {TextColor = Color.Black, Text = " - "}, new Span {TextColor = Color.FromRgba ((double)0 / 255, (double)164 / 255, (double)159 / 255, (double)1)}, new Span {TextColor = Color.Black, Text = " - "}, new Span {TextColor = Color.FromRgba ((double)233 / 255, (double)73 / 255, (double)34 / 255, (double)1)}, new Span {TextColor = Color.Black, Text = " - "}, new Span {TextColor = Color.FromRgba ((double)91 / 255, (double)12 / 255, (double)12 / 255, (double)1)}}}};
var loaiXeBinding = new BindingExtension();
loaiXeBinding.Path = "LoaiXe";
// ProvideValue with a null service provider yields a plain binding resolved against the cell's
// BindingContext.
label.FormattedText.Spans[0].SetBinding (Span.TextProperty, ((IMarkupExtension<BindingBase>)loaiXeBinding).ProvideValue (null));
var tenXeBinding = new BindingExtension();
tenXeBinding.Path = "TenXe";
label.FormattedText.Spans[2].SetBinding (Span.TextProperty, ((IMarkupExtension<BindingBase>)tenXeBinding).ProvideValue (null));
var bienSoBinding = new BindingExtension();
bienSoBinding.Path = "BienSo";
label.FormattedText.Spans[4].SetBinding (Span.TextProperty, ((IMarkupExtension<BindingBase>)bienSoBinding).ProvideValue (null));
var sokmBinding = new BindingExtension();
sokmBinding.Path = "Sokm";
label.FormattedText.Spans[6].SetBinding (Span.TextProperty, ((IMarkupExtension<BindingBase>)sokmBinding).ProvideValue (null));
// Each child entry is (view, column, row); RowSpacing 0 keeps the divider flush against the
// content.
parentView.View = new Grid {RowDefinitions = {contentRow,dividerRow}, Children = {{label,0,0}, {new Label {BackgroundColor = Color.FromRgba ((double)237 / 255, (double)237 / 255, (double)237 / 255, (double)1)}, 0, 1}}, RowSpacing = 0};
return parentView;
}
}

private sealed class NoiDungTemplate
{
internal object LoadDataTemplate ()
{
RowDefinition contentRow;
RowDefinition dividerRow;
Label label;
var parentView = new ViewCell ();
contentRow = new RowDefinition {Height = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("*")};
dividerRow = new RowDefinition {Height = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("1")};
// The margin insets text ten units from the left and right edges only.
label = new Label {VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"), FontSize = 15, BackgroundColor = Color.Transparent, TextColor = Color.Black, Margin = new Thickness (10, 0, 10, 0)};
var noiDungBinding = new BindingExtension();
// Binding paths match property names case-sensitively, so this lower-case path only resolves
// against a property spelled exactly "noiDung".
noiDungBinding.Path = "noiDung";
label.SetBinding (Label.TextProperty, ((IMarkupExtension<BindingBase>)noiDungBinding).ProvideValue (null));
parentView.View = new Grid {RowDefinitions = {contentRow,dividerRow}, Children = {{label,0,0}, {new Label {BackgroundColor = Color.FromRgba ((double)237 / 255, (double)237 / 255, (double)237 / 255, (double)1)}, 0, 1}}, RowSpacing = 0};
return parentView;
}
}
}
}
