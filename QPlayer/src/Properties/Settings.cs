namespace WelsaRio.Properties
{
    using System.Configuration;

    internal sealed partial class Settings
    {
        /// <summary>
        /// Mono's settings provider writes a setting that still has its default value as an empty value, which then
        /// reads back wrong: every setting is set to its value before the save.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                // The self-assignment is what makes the provider write the real value; without it
                // defaults come back empty.
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }
    }
}
