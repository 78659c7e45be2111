/*
 * Declares three enumerations; ProductTypes and Progress list None first, making it their default
 * value.
 */
namespace TB3_System
{
    public enum ProductTypes { None, Standby, Pause, Undo,
        Recording, Pause_Undo, Standby_Save, Preview, Pause_Fix, Rerecording,
        Pause_Re };
}


namespace TB3_System.Models
{
    public enum EditionTypes
    {
        Slim300, Office
    }


    public enum Progress { None, Connecting, Request, Complete }
}
