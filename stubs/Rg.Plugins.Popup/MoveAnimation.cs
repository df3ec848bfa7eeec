// Stand-in for the Rg.Plugins.Popup package: the slide-in animation settings a popup carries.
using Rg.Plugins.Popup.Enums;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Left, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
    public class MoveAnimation
    {
        public MoveAnimation(MoveAnimationOptions positionIn, MoveAnimationOptions positionOut)
        {
            PositionIn = positionIn;
            PositionOut = positionOut;
        }

        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
    }
}
