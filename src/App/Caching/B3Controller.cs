/*
 * Defers entity add and remove notifications while an IReadyCheck reports not ready, and otherwise
 * raises them at once. Deferred requests become pooled QueuedCommand records kept in a buffer.
 * Flush replays them in buffer order, hands each record back to the CommandPool and empties the
 * buffer. Flush does not consult the ready check itself, so the caller decides when replay
 * happens.
 */
using App.Collections;
using App.Data;

namespace App.Caching
{
    public class CommandQueue
    {
        /// <summary>
        /// Consulted on every queue call; only its IsReady answer at that moment decides between
        /// deferring and raising at once.
        /// </summary>
        private IReadyCheck b3Controller;
        private CommandPool pool = new CommandPool();
        private UnorderedList<QueuedCommand> buffer = new UnorderedList<QueuedCommand>(8);
        public CommandQueue(IReadyCheck ss)
        {
            b3Controller = ss;
        }

        public void QueueForward(Entity toAdd)
        {
            if (!b3Controller.IsReady())
            {
                QueuedCommand entry = (QueuedCommand)pool.Acquire();
                entry.SetForward(toAdd);
                buffer.Add(entry);
                return;
            }
            toAdd.RaiseAdded();
        }

        public void QueueReverse(Entity toRemove)
        {
            if (!b3Controller.IsReady())
            {
                QueuedCommand entry = (QueuedCommand)pool.Acquire();
                entry.SetReverse(toRemove);
                buffer.Add(entry);
                return;
            }
            toRemove.RaiseRemoved();
        }

        public bool HasPending()
        {
            return buffer.Count() > 0;
        }

        public void Flush()
        {
            // Count is re-read on each pass, and each record is released right after its event is
            // raised; the buffer is cleared only once all have run.
            for (int i = 0; i < buffer.Count(); i++)
            {
                QueuedCommand entry = buffer.Get(i);
                switch (entry.kind)
                {
                    case QueuedCommand.CommandKind.Forward:
                        entry.target.RaiseAdded();
                        break;
                    case QueuedCommand.CommandKind.Reverse:
                        entry.target.RaiseRemoved();
                        break;
                }
                pool.Release(entry);
            }
            buffer.Clear();
        }
    }

    public class QueuedCommand
    {
        public CommandKind kind;
        public Entity target;

        public void SetForward(Entity e)
        {
            kind = CommandKind.Forward;
            target = e;
        }

        public void SetReverse(Entity e)
        {
            kind = CommandKind.Reverse;
            target = e;
        }

        public void Clear()
        {
            target = null;
        }

        public enum CommandKind
        {
            Forward = 0,
            Reverse = 1,
        }
    }
}

namespace App.Data
{
    /// <summary>
    /// Pool that supplies the QueuedCommand records; both Create overloads return a fresh, empty
    /// instance.
    /// </summary>
    public class CommandPool : ObjectPool2, IValueProvider, IObjectObserver
    {
        public CommandPool()
        {
            Initialize(string.Empty, 256, this, null, null);
        }

        public object Create(string descriptor) => new App.Caching.QueuedCommand();
        public object Create() => new App.Caching.QueuedCommand();
        public string Describe() => null;
    }
}
