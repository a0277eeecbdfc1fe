/*
 * Runs a queue of commands on one unit, one at a time. When no command is active, Update starts
 * the next queued one; otherwise it calls Execute every frame until it returns true, then calls
 * Stop. A started command gets its first Execute on the following frame. The queue is created in
 * Start, so Enqueue and ClearCommandQueue need Start to have run.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour {
    [SerializeField] private bool m_selected;
    [SerializeField] private GameObject m_selectModel;
    public float MovementSpeed = 5.0f;

    private Queue<Command> m_commandList;

    private Command m_currentCommand;

    public void Enqueue(Command command) {
        m_commandList.Enqueue(command);
    }

    public void ClearCommandQueue() {
        m_commandList.Clear();
        // The active command is stopped as well, so the unit goes idle and takes the next queued
        // command on a later frame.
        m_currentCommand?.Stop(this);
        m_currentCommand = null;
    }

    public void Select() {
        m_selected = !m_selected;
        m_selectModel.SetActive(m_selected);
    }

    public void LookAt(Tile t) {
        transform.LookAt(MapManager.TileToWorld(t), Vector3.up);
        // The extra 180° turn about y leaves transform.forward pointing away from the tile.
        transform.rotation *= Quaternion.Euler(0, 180, 0);
    }

    private void Start() {
        m_commandList = new Queue<Command>();
    }

    private void Update() {
        if (m_currentCommand == null) {
            if (m_commandList.Count != 0) {
                m_currentCommand = m_commandList.Dequeue();
                m_currentCommand.Start(this);
            }
        } else {
            if (m_currentCommand.Execute(this)) {
                m_currentCommand.Stop(this);
                m_currentCommand = null;
            }
        }
    }

    private void OnDrawGizmos() {
        m_currentCommand?.DebugDraw();
    }
}
