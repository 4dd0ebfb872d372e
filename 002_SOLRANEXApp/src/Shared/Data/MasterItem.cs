/*
 * An observable menu entry with data, icon, target and text, which raises change notifications
 * through the base SetProperty. Setting IconSource also runs a callback that recomputes
 * HasIconSource. HasIconSource has a private setter, so that callback is the only place in this
 * class that changes it.
 */
using SOLRANEX.Core.Models;

namespace SOLRANEX.App.Shared.Data
{
    public class MasterItem : ObservableObject
    {
        #region Properties
        private object _Data;

        private bool _HasIconSource;
        private string _IconSource;

        private string _Target;
        private string _Text;

        public object Data
        {
            get { return _Data; }
            set { SetProperty(ref _Data, value); }
        }

        public bool HasIconSource
        {
            get { return _HasIconSource; }
            private set { SetProperty(ref _HasIconSource, value); }
        }

        public string IconSource
        {
            get { return _IconSource; }
            // The callback is passed to SetProperty so that HasIconSource is recomputed from the
            // new IconSource.
            set { SetProperty(ref _IconSource, value, nameof(IconSource), _OnIconSourceChanged); }
        }

        public string Target
        {
            get { return _Target; }
            set { SetProperty(ref _Target, value); }
        }

        public string Text
        {
            get { return _Text; }
            set { SetProperty(ref _Text, value); }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// True for any icon string that is not null, empty or whitespace. A blank string such as "
        /// " gives false.
        /// </summary>
        private void _OnIconSourceChanged()
        {
            HasIconSource = !string.IsNullOrWhiteSpace(IconSource);
        }
        public override string ToString()
        {
            return $"[MasterItem: Data={Data}, HasIconSource={HasIconSource}, IconSource={IconSource}, Target={Target}, Text={Text}]";
        }
        #endregion Methods
    }
}
