/*
 * Fixes the save format of view models to JSON by sealing the base class's byte-array Serialize
 * and Deserialize hooks over BundleJsonSerializer. Subclasses supply only the data type.
 */
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Serialization;
using System.Text.Json;

namespace Garvivik.Client.Droid.ViewModels
{
  public abstract class JsonViewModelBase<TSerializable> : ViewModelBase<TSerializable>
  {
    protected JsonViewModelBase(IViewStateLifecycle lifecycle) : base(lifecycle)
    {

    }

    protected sealed override byte[] Serialize(TSerializable data)
    {
      return BundleJsonSerializer.Serialize(data);
    }

    protected sealed override TSerializable? Deserialize(byte[] serializedData)
    {
      return BundleJsonSerializer.Deserialize<TSerializable>(serializedData);
    }
  }
}
