/*
 * Holds the Program class, which declares no members.
 */
namespace BraviLin
{
    public class Program
    {
    }
}
