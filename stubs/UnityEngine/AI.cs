// Stand-in for the Unity engine's navigation (UnityEngine.AI): a surface's walkable area is the set
// of floor boxes under it, and a path exists where boxes touch from the agent to the target; an agent
// walks straight to its destination at its speed. Written for this project.
using System.Collections.Generic;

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
            bool joined = isActiveAndEnabled && NavMeshSurface.Joined(transform.position, targetPosition);
            path.status = joined ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return joined;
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
        private static readonly List<NavMeshSurface> built = new List<NavMeshSurface>();

        // The layers of the walkable geometry; the scene sets them.
        internal int layerMask;
        private List<Bounds> area = new List<Bounds>();

        // The boxes of the active colliders under the surface on its layers, leaving out objects
        // destroyed this frame, a little grown so that pieces meeting at an edge touch, and tall
        // enough to hold a point standing on them.
        public void BuildNavMesh()
        {
            area = new List<Bounds>();
            foreach (Collider c in Engine.colliders)
            {
                if (!c.Live || !Physics.InMask(c, layerMask)) continue;
                Transform t = c.transform;
                while (t != null && t != transform && !Engine.Queued(t.gameObject)) t = t.parent;
                if (t != transform) continue;
                Bounds b = c.bounds;
                area.Add(new Bounds(b.center, b.size + new Vector3(0.02f, 1, 0.02f)));
            }
            built.RemoveAll(s => s == null || s == this);
            built.Add(this);
        }

        // Whether the boxes holding the two points are joined through touching boxes.
        internal static bool Joined(Vector3 from, Vector3 to)
        {
            var boxes = new List<Bounds>();
            foreach (NavMeshSurface s in built)
            {
                if (s != null) boxes.AddRange(s.area);
            }
            var reached = new bool[boxes.Count];
            var open = new Queue<int>();
            for (int i = 0; i < boxes.Count; i++)
            {
                if (boxes[i].Contains(from))
                {
                    reached[i] = true;
                    open.Enqueue(i);
                }
            }
            while (open.Count > 0)
            {
                Bounds box = boxes[open.Dequeue()];
                if (box.Contains(to)) return true;
                for (int i = 0; i < boxes.Count; i++)
                {
                    if (!reached[i] && box.Intersects(boxes[i]))
                    {
                        reached[i] = true;
                        open.Enqueue(i);
                    }
                }
            }
            return false;
        }
    }
}
