using UnityEngine;
using TapjoyUnity;

namespace TapjoyUnity
{
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        /// <summary>
        /// GetFyberUserId this is the place to pass in your Fyber Marketplace user ID to support Fyber Marketplace ad placements on Android.
        /// </summary>
        /// <returns>The fyber user identifier.</returns>
        public override string GetFyberUserId()
        {
            // Returns an empty ID, so no user ID is passed.
            return string.Empty;
        }
    }
}
