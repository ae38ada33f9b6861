/*
 * Checks two parts of the Mobile library outside any page. A command passes its execute parameter
 * to its action. Of the pressed and released gesture recognizers, only the pressed one writes a
 * changed command parameter back to its bound source.
 */
using HeadlessPlatform;
using Mobile.Gestures;
using Xamarin.Forms;
using Xunit;

namespace SimData.Tests
{
    public class MobileTests
    {
        [Fact]
        public void CommandRunsItsActionWithTheGivenParameter()
        {
            object received = null;
            var command = new Mobile.Command(parameter => received = parameter);

            command.Execute("tile 3");

            Assert.Equal("tile 3", received);
        }

        [Fact]
        public void OnlyThePressedParameterFlowsBackToTheBoundSource()
        {
            // The host is made only for its constructor, which installs Xamarin.Forms' platform
            // services and system resources before any bindable object is used.
            new HeadlessHost();
            var pressedSource = new Source { Selected = "none" };
            var releasedSource = new Source { Selected = "none" };
            var pressed = new PressedGestureRecognizer { BindingContext = pressedSource };
            var released = new ReleasedGestureRecognizer { BindingContext = releasedSource };
            pressed.SetBinding(PressedGestureRecognizer.CommandParameterProperty, "Selected");
            released.SetBinding(ReleasedGestureRecognizer.CommandParameterProperty, "Selected");

            // Both sources start at "none" and the targets are set directly. The released source
            // keeping "none" shows that its binding carries nothing back.
            pressed.CommandParameter = "Cut";
            released.CommandParameter = "Weld";

            Assert.Equal("Cut", pressedSource.Selected);
            Assert.Equal("none", releasedSource.Selected);
        }

        class Source
        {
            public object Selected { get; set; }
        }
    }
}
