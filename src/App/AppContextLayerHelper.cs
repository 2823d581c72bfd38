/*
 * Static holder for the current service layer; API returns implementation, which stays null until
 * something sets it.
 */
namespace TalreLin.Geometry.App {
    
    public static class AppContextLayerHelper {
        
        public static IAppContextServiceLayer implementation;

        public static IAppContextServiceLayer API => implementation;
    }
}
