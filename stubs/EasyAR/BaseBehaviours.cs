// Stand-ins for the EasyAR SDK's base behaviours. The SDK never builds here (see ARBuilder),
// so they do nothing.
using UnityEngine;

namespace EasyAR
{
    public class ARCloudBaseBehaviour : MonoBehaviour
    {
    }

    public class AugmenterBaseBehaviour : MonoBehaviour
    {
    }

    public class BarCodeScannerBaseBehaviour : MonoBehaviour
    {
    }

    public class TrackerBaseBehaviour : MonoBehaviour
    {
    }
}
