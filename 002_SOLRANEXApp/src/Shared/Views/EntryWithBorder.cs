/*
 * Adds two bindable properties to ExEntry for showing an error border. Being
 * BindableProperty-backed, they can be set by bindings and styles.
 */
using SOLRANEX.Forms.Controls;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views
{
    /// <summary>
    /// An entry whose border the Android renderer draws: BorderErrorColor while
    /// IsBorderErrorVisible is true, light gray otherwise.
    /// </summary>
    public class EntryWithBorder : ExEntry
    {
        #region BindableProperties
        /// <summary>
        /// Defaults to false, so an entry shows no error border until this is set.
        /// </summary>
        public static readonly BindableProperty IsBorderErrorVisibleProperty = BindableProperty.Create(
            nameof(IsBorderErrorVisible), typeof(bool), typeof(EntryWithBorder), false);

        /// <summary>
        /// Defaults to Color.Red when no colour is given.
        /// </summary>
        public static readonly BindableProperty BorderErrorColorProperty = BindableProperty.Create(
            nameof(BorderErrorColor), typeof(Color), typeof(EntryWithBorder), Color.Red);
        #endregion

        #region Properties
        /// <summary>
        /// Bindings call SetValue directly, so these wrappers must only get and set the value. Any
        /// logic added here would be skipped.
        /// </summary>
        public bool IsBorderErrorVisible
        {
            get { return (bool)GetValue(IsBorderErrorVisibleProperty); }
            set { SetValue(IsBorderErrorVisibleProperty, value); }
        }

        public Color BorderErrorColor
        {
            get { return (Color)GetValue(BorderErrorColorProperty); }
            set { SetValue(BorderErrorColorProperty, value); }
        }
        #endregion
    }
}
