/*
 * Derives a Progression summary from a persisted data model, reading only the PlayerStatus stored
 * under the progression key.
 */
namespace TalreLin.Geometry.App.Synchronization
{
    using TalreLin.Geometry.Core.Progression;
    using VALROVIA.Persistence;

    public class ProgressionCalculator : IProgressionCalculator
    {
        public Progression Compute(DataPersistenceObjectModel dataPersistenceObjectModel)
        {
            PlayerStatus playerStatus;

            object val;
            // Without the key, a new PlayerStatus is used, so the completed-level count is that
            // object's default.
            playerStatus = dataPersistenceObjectModel.GetData().TryGetValue(ProfileStateManager.Commit.progressionKey, out val) ?
                val as PlayerStatus :
                new PlayerStatus();

            return new Progression
            {
                totalCompletedLevels = playerStatus.TotalCompletedLevels
            };
        }
    }
}
