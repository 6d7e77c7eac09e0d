using System;

namespace LionOfNemea.Core.Interfaces
{
    /// <summary>
    /// Tells which sound asset the SoundManager is loading.
    /// </summary>
    public class SoundManagerLoadingArgs : EventArgs
    {
        public string AssetName;

        public SoundManagerLoadingArgs(string assetName)
        {
            AssetName = assetName;
        }
    }
}
