/*
 * Three token kinds; OMNIA_SERVER is 0, so it is the default value.
 */
namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config
{
    public enum TokenType
    {
        OMNIA_SERVER = 0, EAMS = 1, GIS = 2
    }
}
