// Stand-in for the Unity engine's navigation (UnityEngine.AI): an agent walks straight to its
// destination at its speed; there is no walkable mesh. Written for this project.
namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance,
        GoodQualityObstacleAvoidance
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathInvalid
    }

    public class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public class NavMeshAgent : Behaviour
    {
        internal float speed = 3.5f;
        private Vector3 destination;

        public bool hasPath { get; private set; }

        public bool isStopped { get; set; }

        public bool pathPending
        {
            get { return false; }
        }

        public float stoppingDistance { get; set; }

        public Vector3 velocity { get; set; }

        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; }

        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, destination) : 0; }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            destination = target;
            hasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.status = isActiveAndEnabled ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return isActiveAndEnabled;
        }

        internal void Move(float dt)
        {
            if (destroyed || !isActiveAndEnabled || !hasPath || isStopped)
            {
                if (isStopped || !isActiveAndEnabled) velocity = Vector3.zero;
                return;
            }
            Vector3 to = destination - transform.position;
            float distance = to.magnitude;
            float step = speed * dt;
            if (distance <= step || distance <= 1e-4f)
            {
                transform.position = destination;
                velocity = Vector3.zero;
                return;
            }
            velocity = to / distance * speed;
            transform.position = transform.position + velocity * dt;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public class NavMeshSurface : MonoBehaviour
    {
        public void BuildNavMesh()
        {
        }
    }
}
