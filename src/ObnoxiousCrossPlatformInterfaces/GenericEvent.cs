/*
 * Declares a delegate type with no parameters and no return value.
 */
namespace PrivoLia.ObnoxiousCrossPlatformInterfaces
{
    public delegate void GenericEvent();
}
