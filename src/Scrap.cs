/*
 * Awake starts a coroutine that waits 1 / m_updatesPerSecond seconds per turn, from 1 second down
 * to about 0.017 across the allowed range, and the loop does nothing else.
 */
using UnityEngine;

public class Scrap : MonoBehaviour {
    #region Inspector
    [Range(1, 60)]
    [SerializeField] private float m_updatesPerSecond;
    #endregion

    private float m_secondToWait;

    private void Awake() {
        m_secondToWait = 1 / m_updatesPerSecond;
        StartCoroutine(UpdateScrap());
    }

    private System.Collections.IEnumerator UpdateScrap() {
        while (true) {

            yield return new WaitForSeconds(m_secondToWait);
        }
    }
}
