/*
 * A callback type taking one untyped argument, returning nothing.
 */
namespace Yahoo.Shared
{
    public delegate void OneArgDelegate(object arg);
}
