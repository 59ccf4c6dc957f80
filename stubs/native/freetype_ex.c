/* Stands in for libfreetype_ex.so, the engine's own FreeType helper, which FreeType itself lacks:
   it renders a set of characters of a face into one 8-bit coverage bitmap, filling the
   FT_EX_GlyphBatch and FT_EX_GlyphDescription structures that Pulse's FreeType binding declares,
   and reads the line metrics of the face's size. Debian's libfreetype does all the loading and
   rasterising. */
#include <ft2build.h>
#include FT_FREETYPE_H
#include FT_SYNTHESIS_H
#include <stdlib.h>
#include <string.h>

typedef struct
{
	int Rows, Width, Pitch;
	unsigned char *Buffer;
} FT_EX_GlyphBatch;

typedef struct
{
	int CharIndex, OffsetInBitmapX, OffsetInBitmapY, GlyphOffsetX, GlyphOffsetY;
	int GlyphSizeWidth, GlyphSizeHeight, GlyphDimensionWidth, GlyphDimensionHeight;
} FT_EX_GlyphDescription;

/* Line height and the distance from the line's top to its baseline, in pixels, at the face's size. */
void FT_EX_GetLineMetrics(FT_Face face, int *lineHeight, int *baseOffset)
{
	*lineHeight = (int)((face->size->metrics.height + 63) >> 6);
	*baseOffset = (int)((face->size->metrics.ascender + 63) >> 6);
}

/* Loads and renders one character into the face's glyph slot; a bold face is emboldened first. */
static int render(FT_Face face, unsigned int code, int bold, FT_UInt *index)
{
	*index = FT_Get_Char_Index(face, code);
	if (FT_Load_Glyph(face, *index, FT_LOAD_DEFAULT))
		return 0;
	if (bold)
		FT_GlyphSlot_Embolden(face->glyph);
	return FT_Render_Glyph(face->glyph, FT_RENDER_MODE_NORMAL) == 0;
}

/* Lays the characters out in rows no wider than maxWidth, a pixel apart, and renders them into one
   bitmap. It stops at the first glyph that does not fit in maxWidth x maxHeight or cannot be
   rendered: the count returned is that of the glyphs placed, each described in glyphs[i]. The
   bitmap is freed with FT_EX_FreeGlyphBatch. */
int FT_EX_RenderGlyphBatch(FT_Face face, const unsigned int *chars, int count, int bold, int maxWidth,
	int maxHeight, FT_EX_GlyphBatch *batch, FT_EX_GlyphDescription *glyphs)
{
	int lineHeight, baseOffset, x = 0, y = 0, rowHeight = 0, placed = 0, i, row;
	FT_UInt index;
	FT_EX_GetLineMetrics(face, &lineHeight, &baseOffset);
	memset(batch, 0, sizeof(*batch));
	for (; placed < count; placed++)
	{
		FT_EX_GlyphDescription *g = &glyphs[placed];
		FT_Bitmap *bitmap = &face->glyph->bitmap;
		if (!render(face, chars[placed], bold, &index))
			break;
		if (x > 0 && x + (int)bitmap->width > maxWidth)
		{
			x = 0;
			y += rowHeight + 1;
			rowHeight = 0;
		}
		if (x + (int)bitmap->width > maxWidth || y + (int)bitmap->rows > maxHeight)
			break;
		g->CharIndex = (int)index;
		g->OffsetInBitmapX = x;
		g->OffsetInBitmapY = y;
		g->GlyphOffsetX = face->glyph->bitmap_left;
		g->GlyphOffsetY = baseOffset - face->glyph->bitmap_top;
		g->GlyphSizeWidth = (int)bitmap->width;
		g->GlyphSizeHeight = (int)bitmap->rows;
		g->GlyphDimensionWidth = (int)((face->glyph->advance.x + 32) >> 6);
		g->GlyphDimensionHeight = lineHeight;
		if (bitmap->width > 0 && bitmap->rows > 0)
		{
			x += (int)bitmap->width + 1;
			rowHeight = rowHeight > (int)bitmap->rows ? rowHeight : (int)bitmap->rows;
			batch->Width = batch->Width > x - 1 ? batch->Width : x - 1;
			batch->Rows = batch->Rows > y + rowHeight ? batch->Rows : y + rowHeight;
		}
	}
	batch->Pitch = batch->Width;
	batch->Buffer = calloc((size_t)batch->Pitch * batch->Rows + 1, 1);
	for (i = 0; i < placed; i++)
	{
		FT_Bitmap *bitmap = &face->glyph->bitmap;
		render(face, chars[i], bold, &index);
		for (row = 0; row < (int)bitmap->rows; row++)
			memcpy(batch->Buffer + (glyphs[i].OffsetInBitmapY + row) * batch->Pitch + glyphs[i].OffsetInBitmapX,
				bitmap->buffer + row * bitmap->pitch, bitmap->width);
	}
	return placed;
}

void FT_EX_FreeGlyphBatch(FT_EX_GlyphBatch *batch)
{
	free(batch->Buffer);
	batch->Buffer = NULL;
}
