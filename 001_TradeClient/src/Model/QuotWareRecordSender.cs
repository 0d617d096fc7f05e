/*
 * Packs a QC_WARE_QUOT_REQ into a byte buffer. The header struct bytes come first, then
 * m_nWareType and m_nCount, and last m_nCount records of 12 bytes each taken from the UTF-8 bytes
 * of m_pData. SizeOfStruct adds up these parts and writes the total into the header's m_nLen.
 * GetStructBytes calls it first, so the header is serialized with the correct length.
 */
using System;
using System.Text;
using TradeClient.Utils;
using TradeClient.NetWork.IPRCommunication;

namespace TradeClient.Model
{
    public class QuotWareRecordSender
    {
        private QC_WARE_QUOT_REQ _request;
        public QuotWareRecordSender(QC_WARE_QUOT_REQ request)
        {
            _request = request;
        }

        public int SizeOfHead()
        {
            return IPRUtil.SizeOfStruct(_request.m_Head);
        }

        public int SizeOfData()
        {
            // Each record is 12 bytes, so a count of 3 gives 36 data bytes.
            return _request.m_nCount * 12;//_nCount个12字节长
        }

        public int SizeOfStruct()
        {
            int sizeBytes = 0;
            sizeBytes += SizeOfHead();
            sizeBytes += IPRUtil.SizeBytesOfType(_request.m_nCount);//_nCount自身的大小
            sizeBytes += IPRUtil.SizeBytesOfType(_request.m_nWareType);//_nWareType自身大小
            sizeBytes += SizeOfData();

            // This side effect stores the total in the header. The cast to ushort wraps any total
            // above 65535.
            _request.m_Head.m_nLen = (ushort)sizeBytes;

            return sizeBytes;
        }

        public byte[] GetStructBytes()
        {
            //构造分配缓冲区
            byte[] body = new byte[this.SizeOfStruct()];
            // index tracks the write position; each copy advances it by the size it wrote.
            int index = 0;

            //拷贝数据
            Buffer.BlockCopy(IPRUtil.StructToBytes(_request.m_Head), 0, body, index, this.SizeOfHead());
            index += this.SizeOfHead();

            // The ware type goes before the count. The sizing above adds them in the other order,
            // which yields the same total.
            index = IPRUtil.CopyNumberToBytes(_request.m_nWareType, body, index);
            index = IPRUtil.CopyNumberToBytes(_request.m_nCount, body, index);
            // Exactly SizeOfData bytes are copied. Buffer.BlockCopy throws an ArgumentException if
            // m_pData encodes to fewer than m_nCount × 12 bytes.
            Buffer.BlockCopy(System.Text.Encoding.UTF8.GetBytes(_request.m_pData), 0, body, index, this.SizeOfData());

            return body;
        }
    }
}
