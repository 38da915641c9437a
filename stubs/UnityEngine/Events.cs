// Stand-in for the Unity engine's events (UnityEngine.Events): a two-argument event with listeners.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEvent<T0, T1>
    {
        UnityAction<T0, T1> m_listeners;

        public void AddListener(UnityAction<T0, T1> call) => m_listeners += call;

        public void Invoke(T0 arg0, T1 arg1) => m_listeners?.Invoke(arg0, arg1);
    }
}
