/*
 * Re-publishes Unity's trigger callbacks as serialized UnityEvents, so listeners wired in the
 * Inspector or through the public properties receive this component and the other collider. Awake
 * checks the assigned collider and warns if none is set. Otherwise it makes the collider a
 * trigger, warning when it had to change it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


namespace VelraVel.Common.Core.Utils
{
    [DisallowMultipleComponent]
    public class TriggerZone : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// The collider assigned in the Inspector, not one looked up from this GameObject.
        /// </summary>
        public Collider Collider
        {
            get { return this._collider; }
        }


        /// <summary>
        /// These getters expose the event objects so code can add listeners with AddListener.
        /// </summary>
        public TriggerEventHandler OnTriggerEntered
        {
            get { return this._onTriggerEnter; }
        }


        public TriggerEventHandler OnTriggerStayed
        {
            get { return this._onTriggerStay; }
        }

        public TriggerEventHandler OnTriggerExited
        {
            get { return this._onTriggerExit; }
        }

        #endregion

        #region Methods

        protected virtual void Awake()
        {
            if (this._collider == null)
            {
                Debug.LogWarning(string.Format("You need to provide a collider."), this);
                return;
            }

            // Already a trigger: nothing to change and no warning.
            if (this._collider.isTrigger)
                return;

            this._collider.isTrigger = true;

            Debug.LogWarning(string.Format("The collider was not a trigger. Its trigger property has been set to 'true' automatically."), this);
        }


        protected virtual void OnTriggerEnter(Collider otherCollider)
        {
            this._onTriggerEnter.Invoke(this, otherCollider);
        }


        protected virtual void OnTriggerStay(Collider otherCollider)
        {
            this._onTriggerStay.Invoke(this, otherCollider);
        }

        protected virtual void OnTriggerExit(Collider otherCollider)
        {
            this._onTriggerExit.Invoke(this, otherCollider);
        }

        #endregion

        #region Inner Types

        /// <summary>
        /// The arguments are the zone that fired and the collider that entered, stayed in or left
        /// it. A concrete non-generic subclass lets Unity serialize the event.
        /// </summary>
        [Serializable]
        public class TriggerEventHandler : UnityEvent<UnityEngine.Component, Collider> { }


        #endregion

        #region Fields

        [SerializeField]
        private Collider _collider;


        [SerializeField]
        private TriggerEventHandler _onTriggerEnter;


        [SerializeField]
        private TriggerEventHandler _onTriggerStay;


        [SerializeField]
        private  TriggerEventHandler _onTriggerExit;

        #endregion
    }
}
