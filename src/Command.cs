/// <summary>
/// An order a Unit runs: Start on the frame it is dequeued, Execute each frame after until it
/// returns true, then Stop. Stop also runs when the queue is cleared under it.
/// </summary>
public abstract class Command {
    public virtual void Start(Unit unit) { }

    public abstract bool Execute(Unit unit);

    public virtual void Stop(Unit unit) { }

    public virtual void DebugDraw() { }
}
