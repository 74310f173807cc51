/*
 * Hides the update screen action when the feature manager reports ShouldShowUpdateScreen as false;
 * if the lookup fails or the feature is true, the base class's State is returned unchanged.
 */
using System.Windows.Forms;
using RalnoVia.Registration;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Action;

namespace RalnoVia.BeyondMedia
{
	public class ShowUpdateScreen : ShowScreen
	{
        public ShowUpdateScreen()
        {
        }

        public override ActionState State
        {
            get
            {
                bool value;
                if (!SingletonFeatureManager.Instance.GetFeatureAsBool(FeatureIndex.ShouldShowUpdateScreen, out value))
                    return base.State;

                if (value == false)
                    return ActionState.Hidden;

                return base.State;
            }
        }

    }
}
