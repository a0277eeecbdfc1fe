/*
 * Handles every tile change raised by MapManager.OnTileChanged by playing a random clip at the
 * tile's centre. When the old type was Wall, it also spawns scrap rocks around that centre as
 * children of this object. The handler is added in Start and removed in OnDestroy, so the static
 * delegate does not keep calling a destroyed instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrapManager : MonoBehaviour {
    [SerializeField] private AudioSource m_audioSource;
    [SerializeField] private GameObject m_scrapRock;
    [SerializeField] private List<AudioClip> m_audios = new List<AudioClip>();
    [SerializeField] private int m_minScrap = 2, m_maxScrap = 5;

    private List<GameObject> m_scraps = new List<GameObject>();

    private void Start() {
        MapManager.OnTileChanged += TileBroke;
    }

    private void OnDestroy() {
        MapManager.OnTileChanged -= TileBroke;
    }

    private void TileBroke(TileChange change) {
        playAudio(change.NewTile);
        if (change.OldTile == Tile.TileType.Wall) {
            Debug.Log("Success");
            // Drawn once, so the count is one pick from m_minScrap to m_maxScrap.
            int amount = ScrapAmount();
            for (int i = 0; i < amount; i++) {
                m_scraps.Add(Instantiate(m_scrapRock, SpawnLocation(change.NewTile), Quaternion.Euler(RandomRotation()), transform));
            }
        } else {
            Debug.Log("Fail");
        }
    }

    private int ScrapAmount() {
        // The int overload of Range excludes its maximum, so the +1 makes m_maxScrap reachable:
        // with 2 and 5 the result is 2 to 5.
        return Random.Range(m_minScrap, m_maxScrap + 1);
    }

    private void playAudio(Tile t) {
        m_audioSource.transform.position = MapManager.TileToWorld(t);
        m_audioSource.PlayOneShot(m_audios[Random.Range(0, m_audios.Count)]);
    }

    private Vector3 SpawnLocation(Tile t) {
        Vector3 pos = MapManager.TileToWorld(t);
        // Scatters each rock up to half a unit from the tile centre on x and z and lifts it 0.25
        // above the ground.
        pos.x += Random.Range(-0.5f, 0.5f);
        pos.z += Random.Range(-0.5f, 0.5f);
        pos.y += 0.25f;
        return pos;
    }

    private Vector3 RandomRotation() {
        return new Vector3(Random.Range(0, 360 + 1), Random.Range(0, 360 + 1), Random.Range(0, 360 + 1));
    }
}
