namespace myvehicles.CustomViews
{
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
public partial class TaoMoi_ChiTieuView : ContentView
{
/// <summary>
/// Row layout for a vehicle item. The label shows type, name, plate number and odometer reading,
/// each in its own colour, separated by black " - " spans.
/// </summary>
private sealed class XeTemplate
{
internal object LoadDataTemplate ()
{
RowDefinition __rowDefinition6;
RowDefinition __rowDefinition21;
Label __label4;
var parentView = new ViewCell ();
__rowDefinition6 = new RowDefinition {Height = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("*")};
__rowDefinition21 = new RowDefinition {Height = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("1")};
// Spans 1, 3 and 5 are the fixed separators, and the bindings below address spans 0, 2, 4 and 6 by
// index. Inserting or reordering spans shifts which field lands where.
__label4 = new Label {VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"), FontSize = 15, FormattedText = new FormattedString {Spans = {new Span {TextColor = Color.FromRgba ((double)0 / 255, (double)95 / 255, (double)89 / 255, (double)1)}, new Span {TextColor = Color.Black, Text = " - "}, new Span {TextColor = Color.FromRgba ((double)0 / 255, (double)164 / 255, (double)159 / 255, (double)1)}, new Span {TextColor = Color.Black, Text = " - "}, new Span {TextColor = Color.FromRgba ((double)233 / 255, (double)73 / 255, (double)34 / 255, (double)1)}, new Span {TextColor = Color.Black, Text = " - "}, new Span {TextColor = Color.FromRgba ((double)91 / 255, (double)12 / 255, (double)12 / 255, (double)1)}}}};
var __bindingExtension5 = new BindingExtension();
__bindingExtension5.Path = "LoaiXe";
// The binding has no source, so it resolves against the ViewCell's BindingContext, which is the
// list item.
var __binding5 = ((IMarkupExtension<BindingBase>)__bindingExtension5).ProvideValue ((IServiceProvider)null);
__label4.FormattedText.Spans[0].SetBinding (global::Xamarin.Forms.Span.TextProperty, __binding5);
var __bindingExtension6 = new BindingExtension();
__bindingExtension6.Path = "TenXe";
var __binding6 = ((IMarkupExtension<BindingBase>)__bindingExtension6).ProvideValue ((IServiceProvider)null);
__label4.FormattedText.Spans[2].SetBinding (global::Xamarin.Forms.Span.TextProperty, __binding6);
var __bindingExtension7 = new BindingExtension();
__bindingExtension7.Path = "BienSo";
var __binding7 = ((IMarkupExtension<BindingBase>)__bindingExtension7).ProvideValue ((IServiceProvider)null);
__label4.FormattedText.Spans[4].SetBinding (global::Xamarin.Forms.Span.TextProperty, __binding7);
var __bindingExtension8 = new BindingExtension();
__bindingExtension8.Path = "Sokm";
var __binding8 = ((IMarkupExtension<BindingBase>)__bindingExtension8).ProvideValue ((IServiceProvider)null);
__label4.FormattedText.Spans[6].SetBinding (global::Xamarin.Forms.Span.TextProperty, __binding8);
// The star row takes the remaining height and the 1-unit row holds the grey divider label.
// RowSpacing 0 keeps the divider flush against the content.
var __grid3 = new Grid {RowDefinitions = {__rowDefinition6,__rowDefinition21}, Children = {{__label4,0,0}, {new Label {BackgroundColor = Color.FromRgba ((double)237 / 255, (double)237 / 255, (double)237 / 255, (double)1)}, 0, 1}}, RowSpacing = 0};
parentView.View = __grid3;
return parentView;
}
}

/// <summary>
/// Single-line text row with the same divider layout as XeTemplate.
/// </summary>
private sealed class NoiDungTemplate
{
internal object LoadDataTemplate ()
{
RowDefinition __rowDefinition2;
RowDefinition __rowDefinition7;
Label __label1;
var parentView = new ViewCell ();
__rowDefinition2 = new RowDefinition {Height = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("*")};
__rowDefinition7 = new RowDefinition {Height = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("1")};
__label1 = new Label {VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"), FontSize = 15, BackgroundColor = Color.Transparent, TextColor = Color.Black, Margin = new Thickness (10, 0, 10, 0)};
var __bindingExtension = new BindingExtension();
// Binding paths are case-sensitive, so this must match the item's "noiDung" member exactly.
__bindingExtension.Path = "noiDung";
var __binding = ((IMarkupExtension<BindingBase>)__bindingExtension).ProvideValue ((IServiceProvider)null);
__label1.SetBinding (global::Xamarin.Forms.Label.TextProperty, __binding);
// The 10-unit side margin applies only to the text, so the divider still spans the full row width.
var __grid10 = new Grid {RowDefinitions = {__rowDefinition2,__rowDefinition7}, Children = {{__label1,0,0}, {new Label {BackgroundColor = Color.FromRgba ((double)237 / 255, (double)237 / 255, (double)237 / 255, (double)1)}, 0, 1}}, RowSpacing = 0};
parentView.View = __grid10;
return parentView;
}
}
}
}
