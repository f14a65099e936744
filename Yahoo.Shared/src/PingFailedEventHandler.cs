/*
 * Handler type for ping-failure events: sender and PingFailedEventArgs.
 */
namespace Yahoo.Shared
{
    public delegate void PingFailedEventHandler(object sender, PingFailedEventArgs e);
}
