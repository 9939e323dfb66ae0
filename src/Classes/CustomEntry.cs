/*
 * Extends the Xamarin.Forms Entry with extra bindable settings (border color, border width,
 * keyboard height, corner radius, a curved-corner flag and a return key type) plus its own
 * Completed event. Each property's accessors only read and write the matching static
 * BindableProperty, so values set in code, XAML, styles or bindings all share one store, and the
 * declared defaults apply until something sets a value. The event fires only when a caller runs
 * InvokeCompleted.
 */
using System;
using Xamarin.Forms;

namespace myvehicles.Classes
{
    public class CustomEntry : Entry
    {
        /// <summary>
        /// Declared on this class, so handlers attach here rather than to the base Entry event, and
        /// it is raised only through InvokeCompleted.
        /// </summary>
        public event EventHandler Completed;

        public Color BorderColor
        {
            set { SetValue(BorderColorProperty, value); }
            get { return (Color)GetValue(BorderColorProperty); }
        }

        [Obsolete]
        public double BorderWitdh
        {
            set { SetValue(BorderWitdhProperty, value); }
            get { return (double)GetValue(BorderWitdhProperty); }
        }

        [Obsolete]
        public double HeightKeyboard
        {
            set { SetValue(HeightKeyboardProperty, value); }
            get { return (double)GetValue(HeightKeyboardProperty); }
        }

        [Obsolete]
        public double CornerRadius
        {
            set { SetValue(CornerRadiusProperty, value); }
            get { return (double)GetValue(CornerRadiusProperty); }
        }

        public bool IsCurvedConrnerEnable
        {
            get { return (bool)GetValue(IsCurvedConrnerEnableProperty); }
            set { SetValue(IsCurvedConrnerEnableProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public void InvokeCompleted()
        {
            // Passes null as the event arguments, so handlers must not read them; with no
            // subscribers the call does nothing.
            Completed?.Invoke(this, null);
        }

        /// <summary>
        /// Border color defaults to gray.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomEntry), Color.Gray);

        /// <summary>
        /// Device.OnPlatform returns 0 for every platform here, so border width, keyboard height
        /// and corner radius all start at zero.
        /// </summary>
        [Obsolete]
        public static readonly BindableProperty BorderWitdhProperty = BindableProperty.Create("BorderWitdh", typeof(double), typeof(CustomEntry), Device.OnPlatform<double>(0, 0, 0));

        [Obsolete]
        public static readonly BindableProperty HeightKeyboardProperty = BindableProperty.Create("HeightKeyboard", typeof(double), typeof(CustomEntry), Device.OnPlatform<double>(0, 0, 0));

        [Obsolete]
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(double), typeof(CustomEntry), Device.OnPlatform<double>(0, 0, 0));

        /// <summary>
        /// Curved corners are on by default.
        /// </summary>
        public static readonly BindableProperty IsCurvedConrnerEnableProperty = BindableProperty.Create("IsCurvedConrnerEnable", typeof(bool), typeof(CustomEntry), true);

        /// <summary>
        /// The return key type defaults to Done.
        /// </summary>
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create("ReturnType", typeof(ReturnType), typeof(CustomEntry), ReturnType.Done);
    }
}
