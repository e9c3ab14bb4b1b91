/*
 * Declares an empty subclass of ARCloudBaseBehaviour in the EasyAR namespace, adding no members.
 */
namespace EasyAR
{
    public class ARCloudBehaviour : ARCloudBaseBehaviour
    {
    
    }
}
