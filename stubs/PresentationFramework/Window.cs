// Stand-in for WPF's PresentationFramework, which does not load under Mono.
// Mono loads the types of every LoadService overload when a caller calls
// LoadService(Form ...), so the tests copy this assembly beside them where the
// OS is not Windows_NT. It holds only the type that ProdProfile names.
namespace System.Windows
{
    public class Window
    {
    }
}
