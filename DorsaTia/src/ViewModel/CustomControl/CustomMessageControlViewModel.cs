/*
 * Holds a message's text and kind for a message control, and derives its colors and icon from the
 * kind. Only Message and MessageType are stored. BackgroundColor, TextColor and MessageImage have
 * no setters and are recomputed from MessageType on every read. Because of this, setting
 * MessageType also raises change notices for all three, so that bound views fetch the new values
 * through PropertyChanged.
 */
using DorsaTia.Enum;
using System.ComponentModel;
using Xamarin.Forms;

namespace DorsaTia.ViewModel.CustomControl
{
    public class CustomMessageControlViewModel : INotifyPropertyChanged
    {
        private string message;
        private EMessageType messageType;

        /// <summary>
        /// backgroundcolor for the custom message control
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                // A new color is built from MessageType on each read; Info and any type value
                // without its own case get the same color.
                switch (MessageType)
                {
                    case EMessageType.Alert:
                        return Color.FromHex("#fcf8e3");
                    case EMessageType.Error:
                        return Color.FromHex("#f2dede");
                    case EMessageType.Success:
                        return Color.FromHex("#dff0d8");
                    case EMessageType.Info:
                        return Color.FromHex("#d9edf7");
                    default:
                        return Color.FromHex("#d9edf7");
                }
            }
        }

        /// <summary>
        /// Gets the textcolor for the custommessage
        /// </summary>
        public Color TextColor
        {
            get
            {
                // Text colors follow the same cases as BackgroundColor, and the fallback again
                // matches Info.
                switch (MessageType)
                {
                    case EMessageType.Alert:
                        return Color.FromHex("#8a6d3b");
                    case EMessageType.Error:
                        return Color.FromHex("#a94442");
                    case EMessageType.Success:
                        return Color.FromHex("#3c763d");
                    case EMessageType.Info:
                        return Color.FromHex("#31708f");
                    default:
                        return Color.FromHex("#31708f");
                }
            }
        }

        /// <summary>
        /// Gets the image for the custommessage
        /// </summary>
        public ImageSource MessageImage
        {
            get
            {
                // Success maps to "add.png"; types without their own case fall back to "info.png".
                switch (MessageType)
                {
                    case EMessageType.Alert:
                        return ImageSource.FromFile("alert.png");
                    case EMessageType.Error:
                        return ImageSource.FromFile("error.png");
                    case EMessageType.Success:
                        return ImageSource.FromFile("add.png");
                    case EMessageType.Info:
                        return ImageSource.FromFile("info.png");
                    default:
                        return ImageSource.FromFile("info.png");
                }
            }
        }

        /// <summary>
        /// Gets the custommessage
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                // The notice uses the property name as a literal string, so renaming the property
                // means changing this string too.
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Gets the custommessageType
        /// </summary>
        public EMessageType MessageType
        {
            get { return messageType; }
            set
            {
                messageType = value;
                OnPropertyChanged("MessageType");

                // Without these extra notices, bound views would keep the old image and colors
                // after the type changes, since those properties never raise notices of their own.
                OnPropertyChanged("MessageImage");
                OnPropertyChanged("BackgroundColor");
                OnPropertyChanged("TextColor");
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public CustomMessageControlViewModel()
        {

        }

        /// <summary>
        /// Returns quietly when nothing is subscribed; otherwise passes this instance as the sender
        /// and the given name to every handler.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
