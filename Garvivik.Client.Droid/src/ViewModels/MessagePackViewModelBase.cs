/*
 * Fixes the state encoding for view models to MessagePack through BundleSerializer. Subclasses
 * only choose what to save and how to prepare from it. Both methods are sealed, so the encoding
 * stays uniform across subclasses.
 */
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Serialization;

namespace Garvivik.Client.Droid.ViewModels
{
    public abstract class MessagePackViewModelBase<TSerializable> : ViewModelBase<TSerializable>
    {
        protected MessagePackViewModelBase(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        protected sealed override byte[] Serialize(TSerializable data)
        {
            return BundleSerializer.Serialize(data);
        }

        protected sealed override TSerializable Deserialize(byte[] serializedData)
        {
            return BundleSerializer.Deserialize<TSerializable>(serializedData);
        }
    }
}
