/*
 * Concrete bar code scanner component adding nothing to its base.
 */
using UnityEngine;

namespace EasyAR
{
    public class BarCodeScannerBehaviour : BarCodeScannerBaseBehaviour
    {
    }
}
