using DorsaTia.Enum;
using DorsaTia.ViewModel.CustomControl;
using Xamarin.Forms;

namespace DorsaTia.View.CustomControl
{
    /// <summary>
    /// The message banner: Message and MessageType are passed on to its view model, which gives the
    /// colours and the icon.
    /// </summary>
    public partial class CustomMessageControl : ContentView
    {
        public static readonly BindableProperty MessageProperty = BindableProperty.Create("Message", typeof(string), typeof(CustomMessageControl),
            propertyChanged: (bindable, oldValue, newValue) => ((CustomMessageControl)bindable)._viewModel.Message = (string)newValue);

        public static readonly BindableProperty MessageTypeProperty = BindableProperty.Create("MessageType", typeof(EMessageType), typeof(CustomMessageControl), default(EMessageType),
            propertyChanged: (bindable, oldValue, newValue) => ((CustomMessageControl)bindable)._viewModel.MessageType = (EMessageType)newValue);

        private readonly CustomMessageControlViewModel _viewModel = new CustomMessageControlViewModel();

        public CustomMessageControl()
        {
            InitializeComponent();

            // The view model is the content's BindingContext, not the control's, so the page's
            // bindings on the control keep reading the page's view model.
            content.BindingContext = _viewModel;
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public EMessageType MessageType
        {
            get { return (EMessageType)GetValue(MessageTypeProperty); }
            set { SetValue(MessageTypeProperty, value); }
        }
    }
}
