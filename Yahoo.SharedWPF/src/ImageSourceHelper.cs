using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Yahoo.SharedWPF {
	/// <summary>
	/// Loads an image from a path or URI into a frozen ImageSource. Both change notifications are
	/// raised before the UriString setter returns.
	/// </summary>
	public class ImageSourceHelper : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;

		private string _uriString = string.Empty;
		public string UriString {
			get { return _uriString; }
			set {
				if (_uriString != value) {
					_uriString = value;
					_imageSource = LoadImage(value);
					RaisePropertyChanged("UriString");
					RaisePropertyChanged("ImageSource");
				}
			}
		}

		private ImageSource _imageSource;
		public ImageSource ImageSource {
			get { return _imageSource; }
		}

		/// <summary>
		/// The file is read at once and not kept open, so it can be replaced; null when it can't be read.
		/// </summary>
		private static ImageSource LoadImage(string uriString) {
			if (string.IsNullOrEmpty(uriString)) {
				return null;
			}
			try {
				BitmapImage image = new BitmapImage();
				image.BeginInit();
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
				image.UriSource = new Uri(uriString, UriKind.RelativeOrAbsolute);
				image.EndInit();
				image.Freeze();
				return image;
			} catch (Exception) {
				return null;
			}
		}

		protected void RaisePropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
