using System;
using System.Windows;
using System.Windows.Resources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CropTest.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        private System.IO.Stream _CustomImage = null;

        /// <summary>
        /// Gets or sets the CustomImage property.
        /// </summary>
        public System.IO.Stream CustomImage
        {
            get
            {
                return _CustomImage;
            }

            set
            {
                // Reference comparison: assigning the same stream again raises no notification,
                // even if its contents or position have changed.
                if (_CustomImage == value)
                {
                    return;
                }

                _CustomImage = value;
                RaisePropertyChanged("CustomImage");
            }
        }


        private System.IO.Stream _PreviewImage = null;

        /// <summary>
        /// Gets or sets the PreviewImage property.
        /// </summary>
        public System.IO.Stream PreviewImage
        {
            get
            {
                return _PreviewImage;
            }

            set
            {
                // Each timer tick passes a new stream, so every tick raises a change even when the
                // picture has not moved.
                if (_PreviewImage == value)
                {
                    return;
                }

                _PreviewImage = value;
                RaisePropertyChanged("PreviewImage");
            }
        }

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
            if (IsInDesignMode)
            {
                // For data binding in the Expression Blend
            }
            else
            {
                // A relative resource path; if the file is not present, the result is null and the
                // next line throws.
                StreamResourceInfo sri = Application.GetResourceStream(new Uri("images\\enchong.jpg", UriKind.Relative));
                this.CustomImage = sri.Stream;
            }
        }
    }
}
