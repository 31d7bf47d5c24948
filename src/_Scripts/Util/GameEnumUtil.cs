/*
 * Maps GameEnums member names to values by their CRC32 checksum. The static constructor fills the
 * table once from every GameEnums name.
 */
using System;
using System.Collections.Generic;

public static class GameEnumUtil {
    static readonly Dictionary<int, GameEnums> stringToEnum;
    static GameEnumUtil()
    {
        // 아래서 별도의 csv 파일을 이용해서 작업하는 것은 오버 핸들링으로, 시초 설계시 문제로 판단하고 유지.
        stringToEnum = new Dictionary<int, GameEnums>();
        Type type = typeof(GameEnums);
        string[] names = Enum.GetNames(type);
        for (int i = 0; i < names.Length; ++i )
        {
            var tmpEnum = (GameEnums)Enum.Parse(type, names[i]);
            var tmpKey = CRC32B.Checksum(names[i]);
            // Dictionary.Add throws on a duplicate key, so two names with the same checksum would
            // make the static constructor fail.
            stringToEnum.Add(tmpKey, tmpEnum);
        }
    }

    /// <summary>
    /// Null, empty or unmatched names give eUnkown; matching compares checksums of the exact text,
    /// so case and spacing matter.
    /// </summary>
    public static GameEnums StringToEnum(string enumName)
    {
        if (string.IsNullOrEmpty(enumName))
            return GameEnums.eUnkown;

        GameEnums resEnum = GameEnums.eUnkown;
        if(!stringToEnum.TryGetValue(CRC32B.Checksum(enumName), out resEnum))
            return GameEnums.eUnkown;

        return resEnum;
	}

    public static int IndexByGameEnums(GameEnums eBegin, GameEnums ePoint)
    {
        // Zero-based offset past a begin marker: a value one above eBegin gives 0, and eBegin
        // itself gives -1.
        return (int)ePoint - (int)eBegin - 1;
    }
}
