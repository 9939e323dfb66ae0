/*
 * Builds the cell template for a vehicle list: each cell is a two-row grid whose top row holds one
 * label showing the vehicle type, name, plate and km value as coloured spans separated by black
 * dashes, and whose bottom row is a thin grey divider.
 */
using System;

using Xamarin.Forms;

namespace myvehicles.CustomViews
{
    public partial class NhapSoKmView : ContentView
    {
        private DataTemplate LoadDataTemplate()
        {
			// The factory lambda runs for each created cell, so every cell gets its own grid,
			// label and spans bound to its own item.
			return new DataTemplate(() =>
		   {
			   //Khai báo các ô
			   Grid row = new Grid { RowSpacing = 0 };
			   // The first row takes all remaining height.
			   row.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			   // This row is exactly 1 unit high, which gives the divider its thickness.
			   row.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

			   //Tên xe
			   Label lableTitle = new Label { VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(15, 0, 15, 0) };
			   lableTitle.SetBinding(Label.FontSizeProperty, new Binding("fonsize"));
			   lableTitle.SetValue(Grid.RowProperty, 0);

			   var formattedString = new FormattedString();
			   formattedString.Spans.Add(new Span { TextColor = new Color(0.00f / 255.0f, 95.0f / 255.0f, 89.0f / 255.0f, 1.0f) });
			   // Spans are addressed by insertion order, so the bound indexes 0, 2, 4 and 6 shift
			   // if a span is inserted earlier.
			   formattedString.Spans[0].SetBinding(Span.TextProperty, new Binding("LoaiXe"));

			   formattedString.Spans.Add(new Span { TextColor = Color.Black, Text = " - " });

			   formattedString.Spans.Add(new Span { TextColor = new Color(0.00f / 255.0f, 164.0f / 255.0f, 159.0f / 255.0f, 1.0f) });
			   formattedString.Spans[2].SetBinding(Span.TextProperty, new Binding("TenXe"));

			   formattedString.Spans.Add(new Span { TextColor = Color.Black, Text = " - " });

			   formattedString.Spans.Add(new Span { TextColor = new Color(233.0f / 255.0f, 73.0f / 255.0f, 34.0f / 255.0f, 1.0f) });
			   formattedString.Spans[4].SetBinding(Span.TextProperty, new Binding("BienSo"));

			   formattedString.Spans.Add(new Span { TextColor = Color.Black, Text = " - " });

			   formattedString.Spans.Add(new Span { TextColor = new Color(91.0f / 255.0f, 12.0f / 255.0f, 12.0f / 255.0f, 1.0f) });
			   formattedString.Spans[6].SetBinding(Span.TextProperty, new Binding("Sokm"));

			   lableTitle.SetValue(Label.FormattedTextProperty, formattedString);
			   row.Children.Add(lableTitle);
			   //Đường kẻ
			   Label duongke = new Label { BackgroundColor = new Color(237.0f / 255.0f, 237.0f / 255.0f, 237.0f / 255.0f, 1.0f) };
			   // The label has no text, so only its background colour fills the 1-unit row as a
			   // line.
			   duongke.SetValue(Grid.RowProperty, 1);
			   row.Children.Add(duongke);
			   //Đưa ra ngoài
			   return new ViewCell { View = row };
		   }
		    );
        }
    }
}
