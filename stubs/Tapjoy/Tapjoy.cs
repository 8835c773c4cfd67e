// Stand-in for the Tapjoy Unity plugin (TapjoyUnity): the runtime callbacks behaviour and the Android binding installer.
using UnityEngine;

namespace TapjoyUnity
{
    public class TapjoyRuntimeCallbacks : MonoBehaviour
    {
        public virtual string GetFyberUserId() { return null; }
    }
}

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static void Install() { }
    }
}
