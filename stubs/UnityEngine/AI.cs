// Stand-in for the Unity engine: a plain navmesh. Every path is complete and runs straight from the
// agent to its target; nothing stands in the way.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;

        public void ClearCorners()
        {
            corners = new Vector3[0];
            status = NavMeshPathStatus.PathInvalid;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition };
            return false;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        public bool updatePosition = true;
        public bool isStopped;
        public Vector3 nextPosition;

        public bool isOnNavMesh
        {
            get { return isActiveAndEnabled; }
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public void ResetPath()
        {
        }
    }

    public sealed class NavMeshData : Object
    {
    }

    public sealed class NavMeshSurface : MonoBehaviour
    {
        public NavMeshData navMeshData;

        public void BuildNavMesh()
        {
        }

        public AsyncOperation UpdateNavMesh(NavMeshData data)
        {
            return null;
        }
    }
}
