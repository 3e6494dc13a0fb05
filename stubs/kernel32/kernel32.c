/*
 * Stand-in for the Windows profile calls that src/iniCtrl.cs imports from KERNEL32.DLL, for
 * systems other than Windows: kernel32.targets builds it as a shared library named KERNEL32.DLL.
 * Strings arrive as UTF-8; the INI file's path is taken as given. Section and key names match
 * without regard to case, and spaces around names and values are dropped.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a key's line and the end of its section lie in the file's text. */
struct place
{
    const char *line;          /* start of the key's line, or NULL where the key is missing */
    const char *line_end;      /* end of that line, before its trailing spaces and line end */
    const char *value;
    size_t value_length;
    const char *section_end;   /* just past the section's last non-blank line, or NULL */
};

/* Reads the whole file into a NUL-terminated buffer; NULL where it can't be read. */
static char *read_file(const char *path, size_t *length)
{
    FILE *file = fopen(path, "rb");
    char *text;
    long size;

    if (file == NULL)
    {
        return NULL;
    }
    fseek(file, 0, SEEK_END);
    size = ftell(file);
    fseek(file, 0, SEEK_SET);
    text = malloc(size + 1);
    *length = fread(text, 1, size, file);
    text[*length] = '\0';
    fclose(file);
    return text;
}

/* Narrows [*first, *last) to leave out spaces, tabs and \r at both ends. */
static void trim(const char **first, const char **last)
{
    while (*first < *last && isspace((unsigned char)**first))
    {
        (*first)++;
    }
    while (*last > *first && isspace((unsigned char)(*last)[-1]))
    {
        (*last)--;
    }
}

/* Whether [first, last), trimmed, is name without regard to case. */
static int is_name(const char *first, const char *last, const char *name)
{
    trim(&first, &last);
    return (size_t)(last - first) == strlen(name) && strncasecmp(first, name, last - first) == 0;
}

/* Finds the first line of key under [section] in text. */
static void find(const char *text, const char *section, const char *key, struct place *place)
{
    const char *start = text;
    int inside = 0;

    memset(place, 0, sizeof *place);
    while (*start != '\0')
    {
        const char *next = strchr(start, '\n');
        const char *after = next != NULL ? next + 1 : start + strlen(start);
        const char *first = start;
        const char *last = after;
        const char *mark;

        trim(&first, &last);
        if (first < last && *first == '[')
        {
            mark = memchr(first, ']', last - first);
            inside = mark != NULL && is_name(first + 1, mark, section);
            if (inside)
            {
                place->section_end = after;
            }
        }
        else if (inside && first < last)
        {
            place->section_end = after;
            mark = memchr(first, '=', last - first);
            if (place->line == NULL && mark != NULL && is_name(first, mark, key))
            {
                place->line = start;
                place->line_end = last;
                place->value = mark + 1;
                trim(&place->value, &last);
                place->value_length = last - place->value;
            }
        }
        start = after;
    }
}

/* Copies the key's value, or the default where the file, section or key is missing, into buffer,
 * cut to size - 1 characters; returns the number copied. */
unsigned int GetPrivateProfileString(const char *section, const char *key, const char *fallback,
                                     char *buffer, unsigned int size, const char *path)
{
    size_t length = 0;
    char *text = read_file(path, &length);
    const char *value = fallback != NULL ? fallback : "";
    size_t count = strlen(value);
    struct place place;

    if (text != NULL)
    {
        find(text, section, key, &place);
        if (place.line != NULL)
        {
            value = place.value;
            count = place.value_length;
        }
    }
    if (size == 0)
    {
        count = 0;
    }
    else
    {
        count = count < size - 1 ? count : size - 1;
        memcpy(buffer, value, count);
        buffer[count] = '\0';
    }
    free(text);
    return (unsigned int)count;
}

/* The ANSI entry point: the same call, the value as bytes. */
unsigned int GetPrivateProfileStringA(const char *section, const char *key, const char *fallback,
                                      char *buffer, unsigned int size, const char *path)
{
    return GetPrivateProfileString(section, key, fallback, buffer, size, path);
}

/* The key's value read as a decimal integer; the default where the key is missing. */
unsigned int GetPrivateProfileInt(const char *section, const char *key, int fallback, const char *path)
{
    char text[32];
    char buffer[32];

    snprintf(text, sizeof text, "%d", fallback);
    GetPrivateProfileString(section, key, text, buffer, sizeof buffer, path);
    return (unsigned int)strtol(buffer, NULL, 10);
}

/* Sets key=value under [section]: replaces the key's line, or adds it at the end of the section,
 * or adds the section and the line at the end of the file. Every other line stays as it was.
 * Returns 0 where the file can't be written. */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    size_t length = 0;
    char *text = read_file(path, &length);
    const char *eol;
    const char *cut;
    const char *rest;
    struct place place;
    FILE *file;
    int written;

    if (text == NULL)
    {
        text = calloc(1, 1);
    }
    find(text, section, key, &place);
    eol = strchr(text, '\r') != NULL ? "\r\n" : "\n";
    cut = place.line != NULL ? place.line : place.section_end != NULL ? place.section_end : text + length;
    rest = place.line != NULL ? place.line_end : cut;

    file = fopen(path, "wb");
    if (file == NULL)
    {
        free(text);
        return 0;
    }
    fwrite(text, 1, cut - text, file);
    if (cut > text && cut[-1] != '\n')
    {
        fputs(eol, file);
    }
    if (place.section_end == NULL)
    {
        fprintf(file, "[%s]%s", section, eol);
    }
    fprintf(file, "%s=%s%s", key, value, place.line != NULL ? "" : eol);
    fputs(rest, file);
    written = !ferror(file);
    free(text);
    return fclose(file) == 0 && written;
}
