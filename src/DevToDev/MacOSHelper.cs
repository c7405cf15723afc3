/*
 * Every string method of MacOSHelper returns null and the void methods do nothing, so callers get
 * null for each value. MacOSHelperNative has no members.
 */
namespace DevToDev {
    public class MacOSHelperNative {
    }

    public class MacOSHelper {
        public static string dtd_g() {
            return null;
        }

        public static string dtd_o() {
            return null;
        }

        public static string dtd_p() {
            return null;
        }

        public static string dtd_a() {
            return null;
        }

        public static string dtd_e() {
            return null;
        }

        public static string dtd_f() {
            return null;
        }

        public static string dtd_d() {
            return null;
        }

        public static void dtd_z() {
        }

        /// <summary>
        /// The argument is ignored and null is returned for any input.
        /// </summary>
        public static string dtd_i(string a) {
            return null;
        }

        public static void dtd_j(string a) {
        }
    }
}
