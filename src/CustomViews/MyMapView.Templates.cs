/*
 * Builds each row of a combobox-style list: a label bound to the row's item, over a thin separator
 * line, wrapped in a ViewCell.
 */
#pragma warning disable
using Xamarin.Forms;
namespace myvehicles.CustomViews
{
	public partial class MyMapView : global::Xamarin.Forms.ContentView
	{
		private sealed partial class ComboboxTemplate
		{
			internal object LoadDataTemplate()
			{
				Grid grid = new Grid
				{
					RowSpacing = 0
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				// A fixed height of 1 turns the second row into a one-unit divider, while the star
				// row takes the remaining height.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

				Label contentLabel = new Label
				{
					VerticalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(10, 0, 10, 0),
					FontSize = 15,
					BackgroundColor = Color.Transparent,
					TextColor = Color.FromHex("#222222")
				};
				contentLabel.SetBinding(Label.TextProperty, "noiDung");
				// The label keeps the item's "ma" value as its ClassId, alongside the displayed
				// text.
				contentLabel.SetBinding(Element.ClassIdProperty, "ma");
				Grid.SetRow(contentLabel, 0);
				grid.Children.Add(contentLabel);

				Label separator = new Label
				{
					BackgroundColor = Color.FromHex("#EEEEEE")
				};
				Grid.SetRow(separator, 1);
				grid.Children.Add(separator);

				// Wrapping the grid in a ViewCell lets it serve as a list row.
				return new ViewCell { View = grid };
			}
		}
	}
}
