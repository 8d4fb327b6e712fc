// Stand-in for the Addressables package's ResourceManager types: operation handles that finish inside the
// player loop (their Task completes with the result, or with default when the operation failed, as in
// Unity), their status and download progress, resource locations and loaded scenes. Addressables.cs holds
// the operations themselves.
using System;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None = 0,
        Succeeded = 1,
        Failed = 2
    }

    public struct DownloadStatus
    {
        public long TotalBytes;
        public long DownloadedBytes;
        public bool IsDone;

        public float Percent => TotalBytes > 0 ? (float)DownloadedBytes / TotalBytes : (IsDone ? 1f : 0f);
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly Operation<TObject> m_Operation;

        internal AsyncOperationHandle(Operation<TObject> operation) { m_Operation = operation; }

        public Task<TObject> Task => m_Operation.Source.Task;
        public TObject Result => m_Operation.Result;
        public AsyncOperationStatus Status => m_Operation.Status;
        public bool IsDone => m_Operation.Status != AsyncOperationStatus.None;
        public float PercentComplete => IsDone ? 1f : GetDownloadStatus().Percent;

        public bool IsValid() => m_Operation != null && !m_Operation.Released;

        public DownloadStatus GetDownloadStatus()
            => new DownloadStatus { TotalBytes = m_Operation.TotalBytes, DownloadedBytes = m_Operation.DownloadedBytes, IsDone = IsDone };
    }

    // One running operation: it starts at the next turn of the loop and runs its work there.
    internal sealed class Operation<TObject>
    {
        public readonly TaskCompletionSource<TObject> Source = new TaskCompletionSource<TObject>();
        public TObject Result;
        public AsyncOperationStatus Status;
        public Exception Exception;
        public long TotalBytes;
        public long DownloadedBytes;
        public bool Released;

        public async void Run(Func<Operation<TObject>, Task<TObject>> work)
        {
            await System.Threading.Tasks.Task.Yield();
            try
            {
                Result = await work(this);
                Status = AsyncOperationStatus.Succeeded;
            }
            catch (Exception e)
            {
                Exception = e;
                Status = AsyncOperationStatus.Failed;
                Debug.LogError(e.Message);
            }
            Source.SetResult(Result);
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        /// <summary>The address of the entry.</summary>
        string PrimaryKey { get; }

        /// <summary>Where its file is: a local path or a URL.</summary>
        string InternalId { get; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
}
