/*
 * Declares a delegate type with no parameters and no return value, visible only inside this
 * assembly.
 */
namespace VisWpf {
    internal delegate void DispatcherDelegate();

}
