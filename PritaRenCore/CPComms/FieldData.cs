namespace PritaRen.Core.CPComms
{
    /// <summary>
    /// Address of a CP field: group and its index, sub-group and its index.
    /// </summary>
    public interface IFieldData
    {
        byte GroupId { get; set; }
        byte GroupIndex { get; set; }
        byte SubGroupId { get; set; }
        byte SubGroupIndex { get; set; }
        uint FieldId { get; }
    }

    public class FieldDataX : IFieldData
    {
        public byte GroupId { get; set; }
        public byte GroupIndex { get; set; }
        public byte SubGroupId { get; set; }
        public byte SubGroupIndex { get; set; }

        /// <summary>
        /// The id sent to the CP, one byte each: group, group index, sub-group, sub-group index.
        /// </summary>
        public uint FieldId => (uint)((GroupId << 24) | (GroupIndex << 16) | (SubGroupId << 8) | SubGroupIndex);
    }

    /// <summary>
    /// A value that is sent to and read from the CP as raw bytes.
    /// </summary>
    public interface ICPStruct
    {
        int NumBytes();
        byte[] ToBytes();
        void FromBytes(byte[] bytes, int offset);
    }
}
