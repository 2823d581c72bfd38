/*
 * Computes a Progression from a persisted data model in one Compute call.
 */
using VALROVIA.Persistence;

namespace TalreLin.Geometry.App.Synchronization
{
    public interface IProgressionCalculator
    {
        Progression Compute(DataPersistenceObjectModel dataPersistenceObjectModel);
    }
}
