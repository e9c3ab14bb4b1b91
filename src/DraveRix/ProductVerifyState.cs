using UnityEngine;

namespace DraveRix
{
    /// <summary>
    /// Product verify state
    /// </summary>
    public enum ProductVerifyState
    {
        //Product is verifying
        ProductVerifying = 1,
        //Verify Product successful
        ProductVerifySuccessed = 2,
        //Product is invalid
        ProductVerifyFailed = 3,
        //Verify is restricted
        ProductVerifyRestricted = 4,
        //Verify network unavailable
        ProductVerifyNetworkDown = 5,
    }
}
