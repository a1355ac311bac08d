/*
 * Orders update files by UpdateFileType value first and then by their four version bytes, most
 * significant first.
 */
using System;
using System.Collections.Generic;

namespace MineRel
{
    /// <summary>
    /// 本クラスは更新ファイルの比較に関する処理を行う
    /// </summary>
    public class UpdateFileCompare : IComparer<UpdateFile>
    {
        /// <summary>
        /// 更新データのタイプ、バージョンの順に比較する
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>x==yなら0、x&gt;yなら1、x&lt;yなら-1</returns>
        public int Compare(UpdateFile x, UpdateFile y)
        {
            if (x.UpdateFileType < y.UpdateFileType) { return -1; }
            if (x.UpdateFileType > y.UpdateFileType) { return 1; }

            // Bytes compare as unsigned values, so 0xFF sorts above every other byte, and an
            // all-FF version sorts last within its type.
            for (int i = 0; i < 4; i++)
            {
                if (x.Version[i] < y.Version[i]) { return -1; }
                if (x.Version[i] > y.Version[i]) { return 1; }
            }

            return 0;

        }
    }
}
