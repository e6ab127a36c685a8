/*
 * Gives an activity typed launch arguments. TActivityArgs is parsed from the activity's Intent on
 * first access, and the same object is returned after that. It is also exposed untyped through
 * TypelessArguments.
 */
using System;
using Android.OS;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public abstract class GarvivikActivityBase<TActivityArgs> : GarvivikActivityBase
        where TActivityArgs : ActivityArgs
    {
        private readonly Lazy<TActivityArgs> _arguments;

        protected virtual TActivityArgs Arguments => _arguments.Value;

        public override ActivityArgs? TypelessArguments => Arguments;

        protected GarvivikActivityBase()
        {
            _arguments = new Lazy<TActivityArgs>(() => ActivityArgs.FromIntent<TActivityArgs>(Intent));
        }
    }
}
