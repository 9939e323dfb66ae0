/*
 * Builds the row template for BaoDuongView: a ViewCell whose grid shows a text label over a
 * one-unit gray separator line.
 */
using Xamarin.Forms;

namespace myvehicles.CustomViews
{
    public partial class BaoDuongView : ContentView
    {
		/// <summary>
		/// The lambda runs once per cell the template creates, so every row gets its own label and
		/// grid instances.
		/// </summary>
		DataTemplate LoadDataTemplate()
		{
            // returning the ViewCell
           return new DataTemplate(() =>
			{

				var nameLabel = new Label { FontSize = 15, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(10, 0, 10, 0), TextColor = Color.FromRgba(34, 34, 34, 255), BackgroundColor = Color.Transparent };

				Label mNhan = new Label() { BackgroundColor = Color.FromRgb(238, 238, 238) }; 

				// The star row takes all remaining height for the label; the absolute row is
				// exactly 1 unit, so mNhan at column 0, row 1 draws as a thin line.
				Grid grid_all = new Grid
				{
					RowSpacing = 0,
					RowDefinitions = {
										 new RowDefinition {Height=new GridLength(1, GridUnitType.Star)},
										 new RowDefinition {Height=new GridLength(1, GridUnitType.Absolute)},
									 },
					Children =
					{                                                                
						{nameLabel}, 
						{mNhan,0,1}
					}
				};

				var viewCell = new ViewCell
				{
					View = grid_all
				};

				// Both bindings resolve against the cell's binding context; ClassId receives the
				// item's ma value, not displayed text.
				nameLabel.SetBinding(Label.TextProperty, "noiDung");
				nameLabel.SetBinding(Label.ClassIdProperty, "ma");

				return viewCell;

			});

		}
	}
}
