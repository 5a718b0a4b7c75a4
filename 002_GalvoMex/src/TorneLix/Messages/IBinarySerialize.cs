/*
 * Binary self-serialization contract; DoDeserialize must read fields in the same order DoSerialize
 * writes them.
 */
using System.IO;

namespace TorneLix.Messages
{
	public interface IBinarySerialize
	{
		void DoSerialize(BinaryWriter writer);
		void DoDeserialize(BinaryReader reader);
	}
}
