/*
 * Concrete augmenter component adding nothing to AugmenterBaseBehaviour's behaviour.
 */
using UnityEngine;

namespace EasyAR
{
    public class AugmenterBehaviour : AugmenterBaseBehaviour
    {
    }
}
