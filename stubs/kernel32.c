/* Stand-in for the INI calls of Windows' kernel32, GetPrivateProfileString and
   WritePrivateProfileString, built as libkernel32.so where Windows is missing. */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Windows takes '\' as a path separator too. */
static char *unix_path(const char *path)
{
    char *copy = strdup(path), *c;
    for (c = copy; *c; c++)
        if (*c == '\\')
            *c = '/';
    return copy;
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* The file's lines without their line ends; none when the file is missing. */
static char **read_lines(const char *path, size_t *n)
{
    char **lines = NULL, *line = NULL;
    size_t size = 0;
    FILE *f = fopen(path, "r");
    *n = 0;
    if (!f)
        return NULL;
    while (getline(&line, &size, f) != -1) {
        line[strcspn(line, "\r\n")] = '\0';
        lines = realloc(lines, (*n + 1) * sizeof *lines);
        lines[(*n)++] = strdup(line);
    }
    free(line);
    fclose(f);
    return lines;
}

static void free_lines(char **lines, size_t n)
{
    while (n > 0)
        free(lines[--n]);
    free(lines);
}

/* 1 for the header of section, 0 for another section's header, -1 for any other line. */
static int header_of(const char *line, const char *section)
{
    char *copy = strdup(line), *name = trim(copy), *end = strchr(name, ']');
    int result = -1;
    if (*name == '[' && end) {
        *end = '\0';
        result = strcasecmp(trim(name + 1), section) == 0;
    }
    free(copy);
    return result;
}

/* The trimmed value when the line sets key, else NULL; the caller frees it. */
static char *value_of(const char *line, const char *key)
{
    char *copy = strdup(line), *eq = strchr(copy, '='), *value = NULL;
    if (eq) {
        *eq = '\0';
        if (strcasecmp(trim(copy), key) == 0)
            value = strdup(trim(eq + 1));
    }
    free(copy);
    return value;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char *file = unix_path(path), *value = NULL;
    size_t n, i;
    char **lines = read_lines(file, &n);
    int in = 0;
    for (i = 0; i < n && !value; i++) {
        int header = header_of(lines[i], section);
        if (header >= 0)
            in = header;
        else if (in)
            value = value_of(lines[i], key);
    }
    snprintf(ret, size, "%s", value ? value : def);
    free(value);
    free_lines(lines, n);
    free(file);
    return size > 0 ? (int)strlen(ret) : 0;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *path)
{
    char *file = unix_path(path), *value;
    size_t n, i, at;
    char **lines = read_lines(file, &n);
    int in = 0, found = 0, replace = 0;
    FILE *f;
    /* at: where the key's line goes, after the last non-blank line of its section */
    at = n;
    for (i = 0; i < n && !replace; i++) {
        int header = header_of(lines[i], section);
        if (header >= 0) {
            in = header;
            if (header) {
                found = 1;
                at = i + 1;
            }
        } else if (in && (value = value_of(lines[i], key)) != NULL) {
            free(value);
            at = i;
            replace = 1;
        } else if (in && lines[i][strspn(lines[i], " \t")] != '\0') {
            at = i + 1;
        }
    }
    f = fopen(file, "w");
    if (f) {
        for (i = 0; i < n; i++) {
            if (i == at)
                fprintf(f, "%s=%s\n", key, val);
            if (!(replace && i == at))
                fprintf(f, "%s\n", lines[i]);
        }
        if (at == n) {
            if (!found)
                fprintf(f, "[%s]\n", section);
            fprintf(f, "%s=%s\n", key, val);
        }
        fclose(f);
    }
    free_lines(lines, n);
    free(file);
    return f != NULL;
}
