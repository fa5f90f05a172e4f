// The late-binding part of the app state. The inspector callbacks import this namespace; it holds
// no types yet.
namespace MelveNex.AppState.LateBinding
{
}
