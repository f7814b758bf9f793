// Stand-in for Unity's UnityEngine.UI.Selectable (the Unity Editor is not available here).
// Navigation is Unity's automatic mode, by transform positions (no RectTransform here).
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        /// <summary>Selects this object in the current EventSystem.</summary>
        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system != null)
                system.SetSelectedGameObject(gameObject);
        }

        /// <summary>The nearest active, interactable Selectable below this one, or null.</summary>
        public Selectable FindSelectableOnDown()
        {
            Vector3 from = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable s in Engine.AllObjects.OfType<Selectable>())
            {
                if (ReferenceEquals(s, this) || !s.isActiveAndEnabled || !s.IsInteractable() || Engine.IsAsset(s))
                    continue;
                Vector3 to = s.transform.position;
                float dx = to.x - from.x, dy = to.y - from.y, dz = to.z - from.z;
                float dot = -dy;
                if (dot <= 0f)
                    continue;
                float score = dot / (dx * dx + dy * dy + dz * dz);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }

        protected bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
