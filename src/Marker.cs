using System.Collections;
using UnityEngine;

public class Marker : MonoBehaviour {
    [SerializeField] private float m_ttl;

    /// <summary>
    /// Each call restarts the timer, so the marker stays the full ttl after the latest call.
    /// </summary>
    public void WakeUp() {
        StopAllCoroutines();
        StartCoroutine(Appear());
    }

    private IEnumerator Appear() {
        yield return new WaitForSeconds(m_ttl);
        Debug.Log("Disappear!");
        gameObject.SetActive(false);
    }
}
