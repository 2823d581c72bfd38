// Stand-in for the studio sync kit's commit: a snapshot of saved data with its string metadata, computed locally.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kahoot.Profiles;
using Kahoot.Profiles.Synchronization.State;

namespace Kahoot.Synchronization
{
    public interface ICommit : IEquatable<ICommit>, IComparable<ICommit>
    {
        byte[] Data { get; }
        IDictionary<string, string> Metadata { get; }
    }

    /// <summary>Starts the synchronization of a profile: the synchronizer shows it each profile's state manager and listens to Fired.</summary>
    public interface ISynchronizationTrigger
    {
        event Action<IProfile> Fired;

        void Watch(IProfileStateManager state);
    }

    public class Commit : ICommit
    {
        public Commit(byte[] data, IDictionary<string, string> metadata)
        {
            Data = data;
            Metadata = metadata ?? new Dictionary<string, string>();
        }

        public byte[] Data { get; }
        public IDictionary<string, string> Metadata { get; }

        /// <summary>Same bytes and same metadata.</summary>
        public bool Equals(ICommit other)
        {
            return other != null && (Data ?? new byte[0]).SequenceEqual(other.Data ?? new byte[0])
                && Metadata.Count == other.Metadata.Count
                && Metadata.All(pair => other.Metadata.TryGetValue(pair.Key, out string value) && value == pair.Value);
        }

        public override bool Equals(object obj) => obj is ICommit other && Equals(other);

        public override int GetHashCode() => Data == null ? 0 : Data.Length;

        /// <summary>The more recently modified commit sorts first.</summary>
        public int CompareTo(ICommit other)
        {
            return other == null ? -1 : other.GetLastModified().CompareTo(this.GetLastModified());
        }
    }

    public static class CommitExtensions
    {
        const string LastModifiedKey = "last-modified";

        /// <summary>The "last-modified" metadata, written in the invariant culture; DateTime.MinValue when absent or unreadable.</summary>
        public static DateTime GetLastModified(this ICommit commit)
        {
            return commit.Metadata != null && commit.Metadata.TryGetValue(LastModifiedKey, out string text)
                && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue;
        }
    }
}
