/*
 * Defines config-change callback shapes; IniFile registers such listeners through
 * ConfigChangeSource.AddConfigChangeListener.
 */
using DrataNia;
using System.Security.Permissions;



namespace DrataNia
{
    public delegate void ConfigChangedDelegate();
    public interface IConfigChangeListener
    {
        void ConfigChanged(DrataNia.ConfigChangeEvent ce);
    }
}
