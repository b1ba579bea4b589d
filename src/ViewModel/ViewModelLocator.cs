namespace CropTest.ViewModel
{
    /// <summary>
    /// Hands the view models to the pages; App.xaml declares it as the resource "Locator".
    /// </summary>
    public class ViewModelLocator
    {
        private static MainViewModel _Main = null;

        /// <summary>
        /// Gets the MainViewModel, made on first use and kept for the life of the app.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                if (_Main == null)
                {
                    _Main = new MainViewModel();
                }

                return _Main;
            }
        }
    }
}
