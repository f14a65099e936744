using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Yahoo.Messenger.YmCore;
using System.Collections.Specialized;

namespace Yahoo.Messenger.Skins
{
	/// <summary>
	/// Interaction logic for colorpick.xaml
	/// </summary>

	public partial class ColorPick : PopupControl
	{
        public static readonly DependencyProperty UseBrushProperty = DependencyProperty.RegisterAttached(
            "UseBrush", typeof(Brush), typeof(ColorPick), new UIPropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BrushKeyProperty = DependencyProperty.RegisterAttached(
            "BrushKey", typeof(string), typeof(ColorPick), new UIPropertyMetadata(new PropertyChangedCallback(OnBrushKeyChanged)));

        /// <summary>
        /// Shared by every ColorPick. It maps each non-empty BrushKey string to the object that key
        /// was last set on, one entry per key.
        /// </summary>
        static ListDictionary _brushDict = new ListDictionary();

        private Brush _savedBrush;
        public static readonly DependencyProperty CurrentBrushProperty = DependencyProperty.Register(
            "CurrentBrush", typeof(Brush), typeof(ColorPick), new UIPropertyMetadata(Brushes.Black));

        private bool _allowReset = true;

		public ColorPick()
		{
			this.InitializeComponent();
        }

        /// <summary>
        /// OnInitialized - Initialize Dependencies
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.CurrentBrush = GetDefaultBrush();
        }
        
        /// <summary>
        /// OnOpened
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnOpened(EventArgs e)
        {
            // ClosePicker turns reset off, so it has to be turned back on at every opening.
            _allowReset = true;
            // The brush shown when the picker opens. ResetColor returns to it when the pointer
            // leaves a swatch without a click.
            _savedBrush = this.CurrentBrush;
            base.OnOpened(e);
        }

        /// <summary>
        /// GetUseBrush - Static Get Accessor for UseBrush property
        /// </summary>
        /// <param name="obj">Target DependencyObject</param>
        /// <returns>Brush Object</returns>
        public static Brush GetUseBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(UseBrushProperty);
        }

        /// <summary>
        /// SetUseBrush - Static Set Accessor for UseBrush property
        /// </summary>
        /// <param name="obj">Target DependencyObject</param>
        /// <param name="value">Brush value to set</param>
        public static void SetUseBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(UseBrushProperty, value);
        }

        /// <summary>
        /// GetBrushKey - Static Get Accessor for BrushKey property
        /// </summary>
        /// <param name="obj">Target DependencyObject</param>
        /// <returns>string</returns>
        public static string GetBrushKey(DependencyObject obj)
        {
            return (string)obj.GetValue(BrushKeyProperty);
        }

        /// <summary>
        /// SetBrushKey - Static Set Accessor for BrushKey property
        /// </summary>
        /// <param name="obj">Target DependencyObject</param>
        /// <param name="value">string value</param>
        public static void SetBrushKey(DependencyObject obj, string value)
        {
            obj.SetValue(BrushKeyProperty, value);
        }

        //internal functions

        /// <summary>
        /// OnBrushKeyChanged is involved to maintain brush dictionary
        /// </summary>
        /// <param name="dependencyObject">sender</param>
        /// <param name="e">DepedencyPropertyChangedEventArgs</param>
        static void OnBrushKeyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Null or empty keys are never stored. Changing an object's key drops the entry under
            // its old key while that entry is still this object's.
            if (e.OldValue != null && ((string)e.OldValue).Length > 0 && ColorPick._brushDict[e.OldValue] == dependencyObject)
            {
                ColorPick._brushDict.Remove(e.OldValue);
            }
            if (e.NewValue != null && ((string)e.NewValue).Length > 0)
            {
                // ListDictionary.Add throws on a duplicate key. Removing first means the latest
                // object given a key replaces the earlier one.
                ColorPick._brushDict.Remove(e.NewValue);
                ColorPick._brushDict.Add(e.NewValue, dependencyObject);
            }
        }

        // CLR Dependency Accessors
        public Brush CurrentBrush
        {
            get { return (Brush)GetValue(CurrentBrushProperty); }
            set { SetValue(CurrentBrushProperty, value); }
        }

		// Activate Color change

		private void ChangeColor(object sender, EventArgs e)
		{
			UpdateColor(sender as DependencyObject);
		}

		private void UpdateColor(DependencyObject dobj)
		{
			if (dobj == null)
			{
				return;
			}

			Object brush = ColorPick.GetUseBrush(dobj);
			// UseBrush defaults to Black, so a swatch with no UseBrush set still previews Black.
			// Only a value that is not a Brush is ignored.
			if (brush != DependencyProperty.UnsetValue && brush is Brush)
			{
                this.CurrentBrush = brush as Brush;
			}
		}

		// Clear Color change
		private void ResetColor(object sender, EventArgs e)
		{
            // After a click, a MouseLeave on the swatch must not revert the chosen brush.
            if (_allowReset)
            {
                this.CurrentBrush = this._savedBrush;
            }
		}

		// Activate color
		private void ClosePicker(object sender, EventArgs e)
		{
            // Set before the popup closes, so a MouseLeave that follows the click keeps the picked
            // colour.
            _allowReset = false;
			UpdateColor(sender as DependencyObject);
			this.IsOpen = false;
		}

        /// <summary>
        /// GetDefaultBrush gets Grey Brush as a default lis
        /// </summary>
        /// <returns>Brush Object</returns>
        public static Brush GetDefaultBrush()
        {
            // The entry under "ChromeThemeGrey" is cast to SolidColorBrush. Any other type stored
            // under that key makes this throw.
            SolidColorBrush theBrush = null;
            if (_brushDict.Contains("ChromeThemeGrey"))
            {
                theBrush = (SolidColorBrush)(_brushDict["ChromeThemeGrey"]);
            }
            else 
            {
                theBrush = new SolidColorBrush();
                theBrush.Color = Color.FromArgb(0xEE, 0x27, 0x27, 0x27);
                // Setting BrushKey runs OnBrushKeyChanged, which stores this brush. Later calls
                // then return the same instance instead of building a new one.
                ColorPick.SetBrushKey(theBrush, "ChromeThemeGrey");
            }

            return theBrush;
        }

        /// <summary>
        /// GetBrushByKey gets Brush By a String Key for SkinResourceDictionary
        /// </summary>
        /// <param name="strKey">Brush Key String</param>
        /// <returns>Brush Object</returns>
        public static Brush GetBrushByKey(string strKey)
        {
            // Lookup order: the exact key, then the key mapped from a saved legacy preference
            // string, then the default grey. strKey must not be null, because
            // ListDictionary.Contains throws on a null key.
            Brush theBrush = null;
            
                if (_brushDict.Contains(strKey))
                {
                    theBrush = (Brush)(_brushDict[strKey]);
                }

            if (null == theBrush)
            {
                //	Check whether colorpick holds the key of Prefvalue, if not return the default brush.
                string realKey = GetKeyFromLegacyPrefData(strKey);
                if (_brushDict.Contains(realKey))
                {
                    theBrush = (Brush)(_brushDict[realKey]);
                }
            }

            if (null == theBrush)
                theBrush = GetDefaultBrush();

            return (theBrush);
        }

        /// <summary>
        /// Convert PrefData Stored Format into NewKey to find proper Brush in Current SkinResourceDictionary
        /// </summary>
        /// <param name="prefData"></param>
        /// <returns>Brush Key String</returns>
        public static String GetKeyFromLegacyPrefData(string prefData)
        {
            // Tile image names are matched before colours, and a colour only counts if the string
            // contains '#'. Matching is a case-sensitive substring test, so "#0B3279" gives
            // "ChromeThemeBlue" but "#0b3279" falls back to grey. Any unmatched input also gives
            // grey.
            String strReturn = "ChromeThemeGrey"; //default is Grey
            if (prefData.Contains("wood_tile.png"))
            {
                strReturn = "ChromeThemeWood"; 
            }
            else if (prefData.Contains("grass_tile.png"))
            {
                strReturn = "ChromeThemeGrass"; 
            }
            else if(prefData.Contains("#"))
            {
            if (prefData.Contains("272727"))
            {
                strReturn = "ChromeThemeGrey";
            }
            else if (prefData.Contains("0B3279"))
            {
                strReturn = "ChromeThemeBlue";
            }
            else if (prefData.Contains("800080"))
            {
                strReturn = "ChromeThemePurple";
            }
            else if (prefData.Contains("AE1C1C"))
            {
                strReturn = "ChromeThemeRed"; 
            }
            else if (prefData.Contains("D9C917"))
            {
                strReturn = "ChromeThemeYellow"; 
            }
            else if (prefData.Contains("0D8818"))
            {
                strReturn = "ChromeThemeGreen"; 
            }
            
            }
            return strReturn;
        }
	}
}
