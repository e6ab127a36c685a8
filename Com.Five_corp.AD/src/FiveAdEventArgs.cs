/*
 * Two EventArgs types, raised by the listener's start and view-through callbacks, that each store
 * the ad object given to their constructor.
 */
using System;

namespace Com.Five_corp.AD
{
    public class FiveAdStartEventArgs : EventArgs
    {
        private IFiveAdInterface p0;

        public FiveAdStartEventArgs(IFiveAdInterface p0)
        {
            this.p0 = p0;
        }
    }

    public class FiveAdViewThroughEventArgs : EventArgs
    {
        private IFiveAdInterface p0;

        public FiveAdViewThroughEventArgs(IFiveAdInterface p0)
        {
            this.p0 = p0;
        }
    }
}
