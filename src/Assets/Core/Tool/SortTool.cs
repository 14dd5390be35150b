/*
 * Sorts an int array ascending in place by binary insertion sort and returns that same array.
 */
using UnityEngine;
/// <summary>
/// 排序工具
/// </summary>
public class SortTool
{
    /// <summary>
    /// 二分插入排序（升序），直接修改并返回传入的数组
    /// </summary>
    public static int[] binaryInsertSort(int[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            int current = array[i];
            int low = 0;
            int high = i - 1;
            int mid = 0;
            // Binary search for the insertion point; an equal value moves low past it, so equal
            // keys keep their order, e.g. inserting 5 into [2,5,7] ends with low 2.
            while (low <= high)
            {
                mid = (low + high) / 2;
                if (current < array[mid])
                {
                    high = mid - 1;
                }
                else
                {
                    low = mid + 1;
                }
            }
            // Shifts the range low..i-1 one slot right, overwriting array[i], which is why current
            // was saved first.
            for (int j = i - 1; j >= low; j--)
            {
                array[j + 1] = array[j];
            }
            if (low != i)
            {
                array[low] = current;
            }
        }
        return array;
    }
}
