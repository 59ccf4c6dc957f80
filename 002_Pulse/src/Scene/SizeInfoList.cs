using System;
using System.Collections.Generic;

namespace Pulse.Scene
{
     /// <summary>
     /// Size and resize mode of one row or column.
     /// </summary>
     public struct SizeInfo
    {
        public Int32 Size;             // element size (width or height)
        public ResizeMode ResizeMode;       // resize mode

        public SizeInfo(int size, ResizeMode mode)
        {
            Size = size;
            ResizeMode = mode;
        }
    };

     /// <summary>
     /// Row or column sizes. _count is kept equal to _elementsSizes.Count by every member except
     /// Clear.
     /// </summary>
     public class Section
     {
         readonly List<SizeInfo> _elementsSizes;
        
         Int32  _count;           // number of elements.
         Int32 _defaultSize;        // default size.

         public Section()
        {
            _count = 0;
            _elementsSizes = new List<SizeInfo>();
        }

        public void Clear()
    {
            // Only the count is reset; the stored entries stay in the list.
            _count = 0;
    }

        public ResizeMode DefaultResizeMode  { get; set; }

         // returns mode
         public ResizeMode GetResizeMode(int element)
    {
            var mode = ResizeMode.Fixed;
            if(element >= 0 && element < _count)
            {
                mode = _elementsSizes[element].ResizeMode;
        }	
            return mode;
    }

        // set resize mode
         public void SetResizeMode(int element, ResizeMode mode)
        {
            if(element >= 0)
            {
                if (element >= _count)
                {
                    // Setting past the end grows the list with default entries first, so the index
                    // is always valid.
                    Count = element + 1;
                }
                _elementsSizes[element] = new SizeInfo(_elementsSizes[element].Size, mode);
            }
        }

        // Sets the number of elements in the array.
         public Int32 Count
        {
            get
        {
                return _count;
            }
            set
            {
                if(value >= 0)
                {
                    _count = value;
                    if (_count > _elementsSizes.Count)
                    {
                        // Adds the missing entries: going from 3 to 5 adds 2 default entries.
                        for (var i = _count - _elementsSizes.Count; i > 0; i--)
                        {
                            _elementsSizes.Add(new SizeInfo(_defaultSize, DefaultResizeMode));
                        }
                    }
                    else if (_count < _elementsSizes.Count)
                    {
                        _elementsSizes.RemoveRange(_count, _elementsSizes.Count - _count);
                    }                
                }
        }
    }

    //Reset.  Set all elements to default size.
         public void Reset()
        {
            for (var i = 0; i < _count; i++)
            {
                _elementsSizes[i] = new SizeInfo(_defaultSize, DefaultResizeMode);
            }
    }


    //Insert.  Insert elementsCount elements before item element.  Extra
    // elements are set to default size.  The number of elements
    // increases by elementCount.  If postion is beyond existing
    // elements, no new elements are added.
    // Element		Zero based location of the first line to insert.
    // Elements		number of lines to insert.

         public void Insert(int element, int elementsCount)
        {
            // element == _count appends. Each insert goes at the same index, so all new entries
            // end up before the old one.
            if(element >= 0 && element <= _count)
            {
                for (var i = 0; i < elementsCount; i++)
                {
                    var sizeInfo = new SizeInfo(_defaultSize, DefaultResizeMode);
                    _elementsSizes.Insert(element, sizeInfo);

                    _count++;
                }
                                
        }
    }

    //Remove.  Remove elementsCount elements starting at position.  The number of elements
    // decreases by elementCount.
    // Element			Zero based location of the first element to delete.
    // Elements			number of elements to delete.
         public void Remove(int element, int elementsCount)
        {
            if(element >= 0 && element < _count)
            {
                // Clamped to the end: with 5 elements, Remove(3, 10) removes 2.
                if (element + elementsCount > _count)
                {
                    elementsCount = _count - element;
                }

                _elementsSizes.RemoveRange(element, elementsCount);

                _count -= elementsCount;
        }           
    }

         //Returns size of element.
         // Element               Element offset.
         public Int32 GetSize(int element)
            {
            var size = 0;
            if(element >= 0 && element < _count)
            {
                size = _elementsSizes[element].Size;
            }
            return size;
        }


        //Set  size of Element.
        // Element              Zero based element to set.
    
         public void SetSize(int element, int size)
        {
            if(element >= 0)
            {
                if (element >= _count)
                {
                    Count = element + 1;
                }
                _elementsSizes[element] = new SizeInfo(size, _elementsSizes[element].ResizeMode);
            }
        }


    //Set default size.  Default Size is used in Reset, Insert, or Count.
         public Int32 DefaultSize
    {
            get
            {
                return _defaultSize;
            }
            set
            {
                // Zero or negative sizes are ignored, so the old default stays.
                if(value > 0)
                {
                    _defaultSize = value;                    
        }
            }
    }

        // --------Navigation

    //Returns element at the specified offset  from the first element.  A -1 is
    //returned if no size information is available.

         public Int32 Element(int offset)
        {
            if(offset < 0 || _count < 1)
        {
                return -1;
        }	

            var n = 0;	// pixels accumulated
            for(var element = 0; element < _count; element++)
            {
                var sizeInfo = _elementsSizes[element];
                var elementSize = sizeInfo.Size;
                // The test is inclusive at both ends, so an offset on a border gives the earlier
                // element. For sizes 10,20: offset 10 gives 0. Beyond the total length, _count is
                // returned.
                if(n <= offset && n + elementSize >= offset)
                {
                    return element;
                }
                n += elementSize;
            }
            return _count;
        }
             
	//Returns offset from the first element to specified element.
    // A -1 is returned if no element information is available.
        public Int32 Offset(int element)
    {
            // For sizes 10,20,30: Offset(2) = 30.
            var offset = -1;
            if(element >= 0 && element < _count)
            {
                var n = 0;
                for (var i = 0; i < element; i++)
                {
                    var sizeInfo = _elementsSizes[i];
                    n += sizeInfo.Size;
                }
                offset = n;
            }
            return offset;
        }


    //Returns length of all elements.
        public int Length()
        {
            var n = 0;
            for (var i = 0; i < _count; i++)
            {
                var sizeInfo = _elementsSizes[i];
                n += sizeInfo.Size;
            }
            return n;
        }
    }
}
