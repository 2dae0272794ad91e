/*
 * Consumer side of the provider pattern. SubscribeTo attaches to one provider at a time and
 * detaches from the previous one first; that provider then calls NewFrameAvailable here.
 */
using UnityEngine;

namespace ClinicalLayer
{
    public abstract class BodyOrientationUtilizer : MonoBehaviour
    {
        public BodyOrientationProvider currentProvider;
        bool doDebug = true;

		public abstract void NewFrameAvailable ();

        public void SubscribeTo(BodyOrientationProvider provider)
        {
            if (doDebug)
            {
                print(this+" subbing to:"+provider);
            }

            // A null provider leaves the current subscription as it is.
            if (!provider)
            {
                return;
            }

            if (currentProvider)
            {
                if (doDebug)
                {
                    print(this + " unsubbing from current first");
                }
                // UnSubscribeFrom does not clear currentProvider; the field is overwritten just
                // below.
                UnSubscribeFrom(currentProvider);
            }
            provider.AddSubscriber(this);
            currentProvider = provider;
        }

        public void UnSubscribeFrom(BodyOrientationProvider provider)
        {
            if (!provider)
                return;
            if (doDebug)
            {
                print(this + " unsubbing from "+provider);
            }
            provider.RemoveSubscriber(this);
        }

        //hot swap subs to make changes fly without even restarting
        [ContextMenu("Resub")]
        void Resub()
        {   
            // Subscribing to the same provider removes this object and then adds it back, so it
            // stays listed once and picks up changes.
            SubscribeTo(currentProvider);
        }

    }
}
