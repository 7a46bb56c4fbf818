/*
 * Two enums whose zero member, LppNaoDefinido or CppNaoDefinido, is their default value.
 */
namespace PrintServer.MisaLor {
    public enum ELpp { LppNaoDefinido = 0, Lpp6 = 1, Lpp8 = 2 }
    public enum ECpp { CppNaoDefinido = 0, Cpp10 = 1, Cpp12 = 2, Cpp17 = 3, Cpp20 = 4 }

}
