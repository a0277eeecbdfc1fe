/*
 * TileChange carries a changed tile and its previous type for MapManager.OnTileChanged.
 * WinCondition counts the objects tagged Player at Start, decrements on each ladder climb and
 * raises OnWin when the count reaches exactly zero. Update then shows the text, and Escape quits
 * the application.
 */
using System;
using TMPro;
using UnityEngine;

public struct TileChange {
    public Tile NewTile;
    public Tile.TileType OldTile;
}

public class WinCondition : MonoBehaviour {
    public static Action OnWin;
    private static int s_dwarves;

    [SerializeField] private TMP_Text m_text;

    public static void DwarfClimbedLadder() {
        s_dwarves--;
        if (s_dwarves == 0) {
            Debug.Log("All dwarves have escaped");
            OnWin?.Invoke();
        }
    }

    private void Start() {
        s_dwarves = GameObject.FindGameObjectsWithTag("Player").Length;
        m_text.enabled = false;

    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
        if (s_dwarves == 0) {
            m_text.enabled = true;
        }
    }
}
