/*
 * Device codes grouped by explicit hexadecimal starting values. Each member without a value takes
 * the previous value plus one, so MC_Z is 0x11 and M11 is 0x2D. The gaps between groups have no
 * names.
 */
namespace S040Configurazione.Classi
{
    public enum TipoDispositivo
    {
        NA = 0x00,
        MC_D = 0x01,
        MCP50A = 0x02,
        MC = 0x10,
        MC_Z,
        M40 = 0x20,
        M30,
        M20,
        M10,
        M04,
        M03,
        M02,
        M01,
        M31,
        M22,
        M13,
        M21,
        M12,
        M11,
        MIO_40 = 0x30,
        MIO_31,
        MIO_22,
        MIO_13,
        MIO_04,
        MOUT240 = 0x3C,
        MOUT240_2,
        MINP,
        MOUT,
        /// <summary>
        /// The run from MOUT240 at 0x3C puts SF at 0x40 and ends with BSTRIS at 0x4C, below T110 at
        /// 0x50.
        /// </summary>
        SF,
        WSOU,
        WSOUIS,
        WSST,
        WSSTIS,
        WSTR,
        WSTRIS,
        BSOU,
        BSOUIS,
        BSST,
        BSSTIS,
        BSTR,
        BSTRIS,
        T110 = 0X50,
        T110IS,
        S130 = 0x60,
        S130IS,
        M140 = 0x70,
        M140IS,
        MCP150 = 0x80
    }
}
