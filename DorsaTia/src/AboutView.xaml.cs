/*
 * Shows a swipeable carousel of three pages built in code: a black page with a white heading and a
 * long paragraph, then a plain gray page and a plain green page.
 */
using DorsaTia.ViewModel;
using Xamarin.Forms;

namespace DorsaTia
{
    public partial class AboutView : CarouselPage
    {
        public AboutView()
        {
            // InitializeComponent runs first, so any pages the XAML declares come before the three
            // appended below in swipe order.
            InitializeComponent();
            // White TextColor on both labels keeps them readable against this page's black
            // background.
            Children.Add(new ContentPage
            {
                BackgroundColor = Color.Black,
                Content = new StackLayout
                {
                    Children = {
                        new Label{
                            Text = "TESTE",
                            TextColor = Color.White
                        },
                        new Label{
                            Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Etiam mi libero, interdum id facilisis sit amet, congue et nulla. Aliquam ac pretium justo. Pellentesque ullamcorper ante nibh, in vehicula augue ultricies at. Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Donec elementum nisl id scelerisque facilisis. Aenean consequat tempus ornare. Proin sit amet augue cursus lacus sollicitudin lobortis. Sed venenatis in lacus a ullamcorper. Duis faucibus felis varius ornare egestas. Aenean varius convallis lorem. Vestibulum erat tellus, iaculis non lectus a, rhoncus euismod mi. Mauris id pharetra nunc. Sed faucibus at urna vitae pharetra.\n\nQuisque sed vulputate quam, pharetra ullamcorper ipsum. Phasellus blandit eu velit ac luctus. Cras euismod, mi ac laoreet malesuada, libero arcu sagittis nunc, consequat semper nulla purus dapibus mauris. Donec convallis nec ipsum nec ullamcorper. Cras quis molestie mauris, id consequat velit. Vivamus eros lacus, faucibus ut ante a, pellentesque tincidunt massa. Donec sed ex vitae purus rhoncus pulvinar at sed elit. Nam convallis non eros eu ullamcorper.",
                            TextColor = Color.White
                        }
                    }
                }
            });
            // The second and third pages have no content, only a background color.
            Children.Add(new ContentPage
            {
                BackgroundColor = Color.Gray
            });
            Children.Add(new ContentPage
            {
                BackgroundColor = Color.Green
            });
        }


    }
}
