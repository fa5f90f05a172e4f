// Observable properties among the core's custom collections. The deep-linking and explorer UI
// import this namespace; it holds no types yet.
namespace MelveNex.Core.CustomCollections.ObservableProperty
{
}
