using System;

namespace Agilent.B1500.InterOpModels
{
    public static class UserConfigurationDirectory
    {
        /// <summary>
        /// The machine-wide application-data folder, shared by every user.
        /// </summary>
        public static string GetCommonConfigDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }
}
