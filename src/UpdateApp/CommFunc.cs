/*
 * Declares an empty public CommFunc class with no members.
 */
using System.Security.Cryptography;
using System.Web.Script.Serialization;

namespace UpdateApp
{
    public class CommFunc
    {

    }
}
