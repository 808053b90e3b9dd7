/*
 * Exposes a stored Name through the base model's property accessors.
 */
using PlayFab.Json;

public class SettingsGlobalsDataModel : BaseDataModel
{
    public string Name 
    { 
        get { return GetProperty<string>("Name"); }
        set { SetProperty<string>(value, "Name"); }
    }
}
