/*
 * Holds the values read from or written to an insole file, and the size and type keys that pick
 * which entry is read.
 */
using devDept.Geometry;

namespace QuaviRio.Utility
{
    /*
     * 깔창 파일 open, save 하는 정보를 모아 모듈화 시킨 클래스
     */
    public class InsoleReadWriteOption
    {
        /// <summary>
        /// Used as a JSON key when loading, so it must match the file's spelling exactly.
        /// </summary>
        public string InsoleSize { get; set; }
        public string InsoleType { get; set; }
        public string InsoleFootDifference { get; set; }
        public Point3D SelectedInsolePoint1 { get; set; }
        public Point3D SelectedInsolePoint2 { get; set; }
        public Point3D SelectedInsolePoint3 { get; set; }
        public Point3D InsoleBackHeelPoint { get; set; }
        /// <summary>
        /// Kept in the same order as the file's mapping list.
        /// </summary>
        public Point3D[] InsoleMappingPoints { get; set; }
        public double InsoleMetatarsalLocation { get; set; }
        public double InsoleTotalLength { get; set; }

        public InsoleReadWriteOption() { }

        /// <summary>A fresh, empty option set.</summary>
        public static InsoleReadWriteOption Default => new InsoleReadWriteOption();
    }
}
