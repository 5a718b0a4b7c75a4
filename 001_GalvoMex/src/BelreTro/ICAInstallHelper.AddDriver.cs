namespace BelreTro {
    internal partial class ICAInstallHelper {

        /// <summary>
        /// Adds the driver to the receiver's driver list unless an entry already matches it
        /// through StringLike.Like.
        /// </summary>
        private static void AddCitrixDriverInRegistry(string vdxDriverName) {
            var drivers = GetCitrixDriversFromRegistry();
            if(!drivers.Exists(d => GalvoMex.StringLike.Like(d.Trim(), vdxDriverName))) {
                drivers.Add(vdxDriverName);
                WriteCitrixDriversToRegistry(drivers);
            }
        }
    }
}
