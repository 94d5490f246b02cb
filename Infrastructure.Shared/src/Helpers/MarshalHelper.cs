/*
 * Copies marshallable structs between managed objects, unmanaged memory and byte arrays through
 * System.Runtime.InteropServices.Marshal. Array transfers use CoTaskMem memory and single-struct
 * transfers use HGlobal memory, and each reading method frees the memory it reads from. Therefore
 * a pointer from IntPtrFromStuctArray must be consumed by StuctArrayFromIntPtr, and one from
 * StructureToPtr by PtrToStructure or FreeHGlobal. Map chains StructureToPtr and PtrToStructure to
 * reinterpret one layout as another.
 */
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Helpers
{
    public static class MarshalHelper
    {
        public static IntPtr IntPtrFromStuctArray<T>(T[] inputArray) where T : new()
        {
            int arraySize = inputArray.Length;
            T[] outputArray = new T[arraySize];
            // Sized from the first element, so an empty array throws IndexOutOfRangeException
            // here. For a 12-byte struct and 3 elements, 36 bytes are allocated.
            IntPtr outPut = Marshal.AllocCoTaskMem(Marshal.SizeOf(inputArray[0]) * arraySize);
            long ptr = outPut.ToInt64();
            for (int i = 0; i < arraySize; i++)
            {
                // Element i is written at base + i * size, for example at offsets 0, 12 and 24 for
                // 12-byte elements.
                Marshal.StructureToPtr(inputArray[i], new IntPtr(ptr + i * Marshal.SizeOf(inputArray[i])), false);
            }
            return outPut;
        }

        public static T[] StuctArrayFromIntPtr<T>(IntPtr outArray, Int32 size) where T : new()
        {
            T[] arrayOut = new T[size];
            IntPtr arrayOutPtr = outArray;

            for (int i = 0; i < size; i++)
            {
                arrayOut[i] = new T();
                // Fills a new T, then DestroyStructure releases any unmanaged memory the element's
                // fields point to before the block itself is freed below.
                Marshal.PtrToStructure(arrayOutPtr, arrayOut[i]);
                Marshal.DestroyStructure(arrayOutPtr, typeof(T));
                int size1 = Marshal.SizeOf(arrayOut[i]);
                arrayOutPtr = new IntPtr(arrayOutPtr.ToInt64() + size1);
            }
            // The caller's pointer is invalid after this call.
            Marshal.FreeCoTaskMem(outArray);

            return arrayOut;
        }

        public static IntPtr StructureToPtr<T>(T structure) where T : new()
        {
            IntPtr buff = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
            Marshal.StructureToPtr(structure, buff, false);
            return buff;
        }
        /// <summary>
        /// 指针转结构
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ptr"></param>
        /// <returns></returns> 
        public static T? PtrToStructure<T>(IntPtr ptr) where T : new()
        {
            var obj = (T?)Marshal.PtrToStructure(ptr, typeof(T));
            // The pointer is freed after reading, so it must come from AllocHGlobal and must not
            // be used again.
            Marshal.FreeHGlobal(ptr);
            return obj;
        }
        public static T2? Map<T1, T2>(T1 t1)
            where T1 : new()
            where T2 : new()
        {
            // The unmanaged buffer is sized for T1 and read as T2, so T2's layout should not be
            // larger than T1's.
            return MarshalHelper.PtrToStructure<T2>(MarshalHelper.StructureToPtr(t1));
        }

        public static void FreeHGlobal(ref IntPtr ptr)
        {
            Marshal.FreeHGlobal(ptr);
        }

        public static byte[] StructToBytes<T>(T structure) where T : new()
        {
            int size = Marshal.SizeOf(structure);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structure, buffer, false);
                byte[] bytes = new byte[size];
                Marshal.Copy(buffer, bytes, 0, size);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static T BytesToStruct<T>(byte[] bytes) where T : new()
        {
            int size = Marshal.SizeOf<T>();
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Copies exactly SizeOf<T>() bytes, so a shorter array throws and extra bytes are
                // ignored.
                Marshal.Copy(bytes, 0, buffer, size);
                return Marshal.PtrToStructure<T>(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
