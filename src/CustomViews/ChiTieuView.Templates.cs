/*
 * Builds, in code, the row cells for two lists in ChiTieuView. ListTemplateLoader lays out one
 * line of three bound labels with a thin divider row beneath it. ComboboxTemplateLoader hands off
 * to XeTemplate, which puts four bound vehicle fields into a single formatted label that also has
 * a divider row. Every LoadDataTemplate call builds a new ViewCell, so list rows never share
 * views. Bindings resolve against whatever item the list assigns as each cell's BindingContext.
 */
using System;
using myvehicles.Models;
using Xamarin.Forms;

namespace myvehicles.CustomViews
{
    public partial class ChiTieuView : ContentView
    {
        // Mẫu dòng của danh sách chọn xe (lst_combobox): chính là XeTemplate.
        private sealed class ComboboxTemplateLoader
        {
            internal ChiTieuView root;
            internal object[] parentValues;
            /// <summary>
            /// Creating a new XeTemplate on each call gives the combobox rows exactly the
            /// vehicle-cell layout, with separate view instances per row.
            /// </summary>
            internal object LoadDataTemplate() => new XeTemplate().LoadDataTemplate();
        }

        // Mẫu dòng của danh sách chi tiêu (lst): loại chi tiêu, thời gian, số tiền.
        private sealed class ListTemplateLoader
        {
            internal ChiTieuView root;
            internal object[] parentValues;
            internal object LoadDataTemplate()
            {
                // Zero spacing keeps the divider row flush against the content row and removes
                // gaps between the three columns.
                Grid grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
                // The star weights 1.8 : 1 : 1.1 split the width proportionally. In a 390-unit
                // row, the total weight is 3.9, which gives 180, 100 and 110 units.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The fixed height of 1 turns this row into a separator line, and the star row
                // above takes the rest of the cell height.
                grid.RowDefinitions.Add(new RowDefinition { Height = 1 });

                Label noidung = new Label { VerticalTextAlignment = TextAlignment.Center, TextColor = Color.Black, Margin = new Thickness(5, 0, 0, 0) };
                // Binding paths are strings that are looked up on the row's item at runtime. A
                // misspelled or missing property leaves the label empty rather than throwing.
                noidung.SetBinding(Label.TextProperty, "noidung");
                grid.Children.Add(noidung, 0, 0);
                Label thoigian = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black };
                thoigian.SetBinding(Label.TextProperty, "thoigian");
                grid.Children.Add(thoigian, 1, 0);
                // End alignment plus a 5-unit right margin mirrors the 5-unit left margin on the
                // first label.
                Label sotien = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End, TextColor = Color.Black, Margin = new Thickness(0, 0, 5, 0) };
                sotien.SetBinding(Label.TextProperty, "sotien");
                grid.Children.Add(sotien, 2, 0);

                Label duongke = new Label { BackgroundColor = Color.FromRgb(237, 237, 237) };
                // The arguments are left, right, top and bottom: columns 0 up to 3 and rows 1 up
                // to 2. This makes the divider span all three columns in the 1-unit row, so adding
                // a column means raising 3.
                grid.Children.Add(duongke, 0, 3, 1, 2);
                return new ViewCell { View = grid };
            }
        }

        private sealed partial class XeTemplate
        {
            internal object LoadDataTemplate()
            {
                RowDefinition contentRow = new RowDefinition();
                RowDefinition dividerRow = new RowDefinition();
                Span spanLoaiXe = new Span();
                Span spanGach1 = new Span();
                Span spanTenXe = new Span();
                Span spanGach2 = new Span();
                Span spanBienSo = new Span();
                Span spanGach3 = new Span();
                Span spanSokm = new Span();
                FormattedString formattedString = new FormattedString();
                Label label = new Label();
                Label dividerLabel = new Label();
                Grid grid = new Grid();
                ViewCell viewCell = new ViewCell();
                // Each cell gets its own name scope, so any named elements inside it resolve per
                // row instead of clashing across rows.
                Xamarin.Forms.Internals.NameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(viewCell, nameScope);
                grid.RowSpacing = 0.0;
                // "*" becomes a star height, so the content row fills whatever the 1-unit divider
                // row leaves.
                contentRow.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*");
                grid.RowDefinitions.Add(contentRow);
                dividerRow.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1");
                grid.RowDefinitions.Add(dividerRow);
                label.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center");
                label.Margin = new Thickness(10.0, 0.0, 10.0, 0.0);
                // Font size comes from fonsize on the item, so each row can carry its own size.
                // ProvideValue(null) builds the binding without a service provider.
                label.SetBinding(Label.FontSizeProperty, ((Xamarin.Forms.Xaml.IMarkupExtension<BindingBase>)new Xamarin.Forms.Xaml.BindingExtension
                {
                    Path = "fonsize"
                }).ProvideValue(null));
                // The row is set here, but the label is only added to the grid after its formatted
                // text is complete.
                Grid.SetRow(label, 0);
                spanLoaiXe.SetBinding(Span.TextProperty, ((Xamarin.Forms.Xaml.IMarkupExtension<BindingBase>)new Xamarin.Forms.Xaml.BindingExtension
                {
                    Path = "LoaiXe"
                }).ProvideValue(null));
                spanLoaiXe.TextColor = new Color(0.0, 0.37254902720451355, 0.3490196168422699, 1.0);
                // The order of Spans.Add is the display order. An item with fields A, B, C and D
                // shows as "A - B - C - D".
                formattedString.Spans.Add(spanLoaiXe);
                spanGach1.TextColor = Color.Black;
                spanGach1.Text = " - ";
                formattedString.Spans.Add(spanGach1);
                spanTenXe.SetBinding(Span.TextProperty, ((Xamarin.Forms.Xaml.IMarkupExtension<BindingBase>)new Xamarin.Forms.Xaml.BindingExtension
                {
                    Path = "TenXe"
                }).ProvideValue(null));
                spanTenXe.TextColor = new Color(0.0, 0.6431372761726379, 0.6235294342041016, 1.0);
                formattedString.Spans.Add(spanTenXe);
                spanGach2.TextColor = Color.Black;
                spanGach2.Text = " - ";
                formattedString.Spans.Add(spanGach2);
                spanBienSo.SetBinding(Span.TextProperty, ((Xamarin.Forms.Xaml.IMarkupExtension<BindingBase>)new Xamarin.Forms.Xaml.BindingExtension
                {
                    Path = "BienSo"
                }).ProvideValue(null));
                spanBienSo.TextColor = new Color(0.9137254953384399, 0.2862745225429535, 0.13333334028720856, 1.0);
                formattedString.Spans.Add(spanBienSo);
                spanGach3.TextColor = Color.Black;
                spanGach3.Text = " - ";
                formattedString.Spans.Add(spanGach3);
                spanSokm.SetBinding(Span.TextProperty, ((Xamarin.Forms.Xaml.IMarkupExtension<BindingBase>)new Xamarin.Forms.Xaml.BindingExtension
                {
                    Path = "Sokm"
                }).ProvideValue(null));
                spanSokm.TextColor = new Color(0.35686275362968445, 0.0470588244497776, 0.0470588244497776, 1.0);
                formattedString.Spans.Add(spanSokm);
                // Setting FormattedText only after all seven spans are added attaches the finished
                // string in one step. FormattedText takes precedence over Text.
                label.SetValue(Label.FormattedTextProperty, formattedString);
                grid.Children.Add(label);
                dividerLabel.BackgroundColor = new Color(0.929411768913269, 0.929411768913269, 0.929411768913269, 1.0);
                // Without SetRow the divider would default to row 0 and lie over the label instead
                // of forming the 1-unit line.
                Grid.SetRow(dividerLabel, 1);
                grid.Children.Add(dividerLabel);
                viewCell.View = grid;
                return viewCell;
            }
        }
    }
}
