// Stand-in for RotaryHeart's SerializableDictionary: a plain Dictionary (the scene builder fills it as the Inspector would).
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
