/*
 * A delegate type for callbacks that take no arguments and return nothing.
 */
namespace Yahoo.Shared
{
    public delegate void ZeroArgDelegate();
}
