// Stand-in for the engine's navigation agent (UnityEngine.AI), kept plain: an enabled, unstopped
// agent walks its object in a straight line to its destination at its speed.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        private Vector3 _destination;

        public Vector3 velocity { get; private set; }
        public float remainingDistance { get; private set; }

        /// <summary>
        /// True from the moment a destination is set until it is reached.
        /// </summary>
        public bool hasPath { get; private set; }

        /// <summary>
        /// True until the agent's next step works out the path.
        /// </summary>
        public bool pathPending { get; private set; }

        public Vector3 destination
        {
            get => _destination;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            remainingDistance = Vector3.Distance(transform.position, target);
            hasPath = true;
            pathPending = true;
            return true;
        }

        internal void Step(float deltaTime)
        {
            pathPending = false;
            velocity = Vector3.zero;
            if (!hasPath || isStopped)
            {
                return;
            }
            Vector3 toTarget = _destination - transform.position;
            float step = speed * deltaTime;
            if (step >= toTarget.magnitude)
            {
                transform.position = _destination;
                remainingDistance = 0;
                hasPath = false;
                return;
            }
            velocity = toTarget.normalized * speed;
            transform.position += velocity * deltaTime;
            remainingDistance = toTarget.magnitude - step;
        }
    }
}
