using System.Collections;
using UnityEngine;

public class Marker : MonoBehaviour {
    [SerializeField] private float m_ttl;

    /// <summary>
    /// Each call starts a new timer. An older timer can still hide the marker early.
    /// </summary>
    public void WakeUp() {
        StartCoroutine(Appear());
    }

    private IEnumerator Appear() {
        yield return new WaitForSeconds(m_ttl);
        Debug.Log("Disappear!");
        gameObject.SetActive(false);
    }
}
