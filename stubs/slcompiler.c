/*
 * Stand-in for slcompiler.dll, the model compiler that Translation/SLCompilerDllWrapper.cs calls: SLCompile,
 * getCompilationSuccess, getProgress, killSlCompiler. The real one turns the translator's model XML into C++ and
 * builds the model DLL; this one compiles nothing. It reads the variables of the model XML (<systemsettings>'
 * <systemparameter>s with their values and <variabledefinitions>' <variable>s with their Sumo symbol and unit, each
 * starting at the number the LoadBlock's setvalues code gives it, as the compiled model does) and writes them as
 * the "model DLL" file that the sumocore stand-in loads: a text file, see csumo_model_load in sumocore.c. Strings
 * arrive as .NET byte arrays without a terminating zero, as in sumocore.c.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))

/* 0 done, 1 not started, 2 running, 3 compilation failed, 4 linking failed; getCompilationSuccess negates it */
static int state = 1;
static int progress = 0;

static char *arg(const char *p)
{
	size_t n;
	uint32_t length, high;
	char *s;
	if (p == NULL)
		return NULL;
	n = strlen(p);
	memcpy(&length, p - 8, 4);
	memcpy(&high, p - 4, 4);
	if (high == 0 && length > 0 && length <= n)
		n = length;
	s = malloc(n + 1);
	memcpy(s, p, n);
	s[n] = '\0';
	return s;
}

static int is_dir(const char *path)
{
	struct stat st;
	return path != NULL && stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static char *read_file(const char *path)
{
	FILE *f = fopen(path, "rb");
	char *data;
	long n;
	if (f == NULL)
		return NULL;
	fseek(f, 0, SEEK_END);
	n = ftell(f);
	fseek(f, 0, SEEK_SET);
	data = malloc(n + 1);
	if (n < 0 || fread(data, 1, n, f) != (size_t)n) {
		free(data);
		fclose(f);
		return NULL;
	}
	data[n] = '\0';
	fclose(f);
	return data;
}

/* writes XML text (entities decoded) to out, with tabs and line ends as spaces */
static void put_text(FILE *out, const char *s, const char *end)
{
	while (s < end) {
		if (*s == '&') {
			const char *semi = memchr(s, ';', end - s);
			unsigned long code = 0;
			if (semi == NULL) {
				fputc(*s++, out);
				continue;
			}
			if (strncmp(s, "&amp;", 5) == 0)
				code = '&';
			else if (strncmp(s, "&lt;", 4) == 0)
				code = '<';
			else if (strncmp(s, "&gt;", 4) == 0)
				code = '>';
			else if (strncmp(s, "&quot;", 6) == 0)
				code = '"';
			else if (strncmp(s, "&apos;", 6) == 0)
				code = '\'';
			else if (s[1] == '#')
				code = s[2] == 'x' ? strtoul(s + 3, NULL, 16) : strtoul(s + 2, NULL, 10);
			if (code < 0x80) {
				fputc(code == '\t' || code == '\n' || code == '\r' ? ' ' : (int)code, out);
			} else if (code < 0x800) {
				fputc(0xC0 | (code >> 6), out);
				fputc(0x80 | (code & 0x3F), out);
			} else if (code < 0x10000) {
				fputc(0xE0 | (code >> 12), out);
				fputc(0x80 | ((code >> 6) & 0x3F), out);
				fputc(0x80 | (code & 0x3F), out);
			} else {
				fputc(0xF0 | (code >> 18), out);
				fputc(0x80 | ((code >> 12) & 0x3F), out);
				fputc(0x80 | ((code >> 6) & 0x3F), out);
				fputc(0x80 | (code & 0x3F), out);
			}
			s = semi + 1;
		} else {
			fputc(*s == '\t' || *s == '\n' || *s == '\r' ? ' ' : *s, out);
			s++;
		}
	}
}

/* the value of attribute name in the start tag [tag, end), or NULL; *len gets its length */
static const char *attribute(const char *tag, const char *end, const char *name, size_t *len)
{
	size_t n = strlen(name);
	const char *p = tag;
	while ((p = memmem(p, end - p, name, n)) != NULL) {
		const char *q = p + n;
		if ((p[-1] == ' ' || p[-1] == '\t' || p[-1] == '\n' || p[-1] == '\r') && *q == '=' && (q[1] == '"' || q[1] == '\'')) {
			const char *close = memchr(q + 2, q[1], end - q - 2);
			if (close == NULL)
				return NULL;
			*len = close - (q + 2);
			return q + 2;
		}
		p = q;
	}
	return NULL;
}

static void put_attribute(FILE *out, const char *tag, const char *end, const char *name)
{
	size_t len;
	const char *v = attribute(tag, end, name, &len);
	if (v != NULL)
		put_text(out, v, v + len);
}

/* the text of child element name inside [from, to), or NULL */
static const char *child(const char *from, const char *to, const char *name, size_t *len)
{
	char open[64], close[64];
	const char *p, *gt, *e;
	snprintf(open, sizeof(open), "<%s", name);
	snprintf(close, sizeof(close), "</%s>", name);
	for (p = from; (p = memmem(p, to - p, open, strlen(open))) != NULL; p++) {
		char after = p[strlen(open)];
		if (after != '>' && after != ' ' && after != '/')
			continue;
		gt = memchr(p, '>', to - p);
		if (gt == NULL)
			return NULL;
		if (gt[-1] == '/') {
			*len = 0;
			return gt;
		}
		e = memmem(gt + 1, to - gt - 1, close, strlen(close));
		if (e == NULL)
			return NULL;
		*len = e - (gt + 1);
		return gt + 1;
	}
	return NULL;
}

static int type_code(const char *tag, const char *end)
{
	size_t len;
	const char *t = attribute(tag, end, "datatype", &len);
	if (t == NULL)
		return 0;
	if (len > 5 && strncmp(t + len - 5, "ARRAY", 5) == 0)
		return 4;
	if (len == 3 && strncmp(t, "INT", 3) == 0)
		return 1;
	if (len == 4 && strncmp(t, "BOOL", 4) == 0)
		return 2;
	if (len == 6 && strncmp(t, "STRING", 6) == 0)
		return 3;
	return 0;
}

/* the element count of an array: the product of its "dimensions" */
static long elements(const char *tag, const char *end)
{
	size_t len;
	const char *d = attribute(tag, end, "dimensions", &len), *stop;
	long n = 1;
	char *next;
	if (d == NULL)
		return 1;
	for (stop = d + len; d < stop; d = next) {
		long k = strtol(d, &next, 10);
		if (next == d)
			next++;
		else if (k > 0)
			n *= k;
	}
	return n;
}

/* the number that the statement "cname = <number>;" in [from, to) (the LoadBlock's setvalues code) gives cname */
static void put_set_value(FILE *out, const char *cname, size_t n, const char *from, const char *to)
{
	const char *p;
	for (p = from; p != NULL && p < to && (p = memmem(p, to - p, cname, n)) != NULL; p += n) {
		const char *q = p + n, *number;
		size_t len;
		if (p > from && p[-1] != '\n' && p[-1] != ' ' && p[-1] != '\t')
			continue;
		q += strspn(q, " \t");
		if (*q != '=')
			continue;
		number = q + 1 + strspn(q + 1, " \t");
		len = strspn(number, "0123456789.eE+-");
		if (len > 0 && number[len + strspn(number + len, " \t")] == ';') {
			fwrite(number, 1, len, out);
			return;
		}
	}
}

/* writes one model line for the <variable> or <systemparameter> start tag [tag, end) and its body [end, body_end);
   a variable without a value attribute starts at the value that the setvalues code [sv, sv_end) gives it */
static void put_variable(FILE *out, const char *tag, const char *end, const char *body_end, const char *sv, const char *sv_end)
{
	size_t len;
	const char *s, *name, *v;
	int type = type_code(tag, end);

	put_attribute(out, tag, end, "cname");
	fputc('\t', out);
	/* the core names a variable by its Sumo symbol in its namespace, as VariableItem does */
	if ((v = attribute(tag, end, "namespace", &len)) != NULL && len > 0) {
		put_text(out, v, v + len);
		fputs("__", out);
	}
	s = child(end, body_end, "sumosymbol", &len);
	if (s != NULL && len > 0)
		put_text(out, s, s + len);
	else if ((name = attribute(tag, end, "name", &len)) != NULL)
		put_text(out, name, name + len);
	fprintf(out, "\t%d\t%ld\t", type, type == 4 ? elements(tag, end) : 1);
	if ((v = attribute(tag, end, "arrayDimensionVariables", &len)) != NULL) {
		const char *p;
		for (p = v; p < v + len; p++)
			if (*p == ',')
				fputc('|', out);
			else if (*p != ' ')
				fputc(*p, out);
	}
	fputc('\t', out);
	s = child(end, body_end, "unit", &len);
	if (s != NULL)
		put_text(out, s, s + len);
	fputc('\t', out);
	if (attribute(tag, end, "value", &len) != NULL)
		put_attribute(out, tag, end, "value");
	else if ((v = attribute(tag, end, "cname", &len)) != NULL && len > 0)
		put_set_value(out, v, len, sv, sv_end);
	fputc('\n', out);
}

/* turns the model XML into the model file; 0 on success, 3 if the XML is not a model, 4 if the file can't be written */
static int translate(const char *in, const char *out_path)
{
	char *xml = read_file(in);
	const char *p, *end, *body_end, *sv, *sv_end = NULL;
	FILE *out;
	int count = 0;

	if (xml == NULL || strstr(xml, "<model") == NULL || strstr(xml, "<variabledefinitions") == NULL) {
		free(xml);
		return 3;
	}
	out = fopen(out_path, "w");
	if (out == NULL) {
		free(xml);
		return 4;
	}
	if ((sv = strstr(xml, "<blocksection id=\"setvalues\">")) != NULL && (sv_end = strstr(sv, "</blocksection>")) == NULL)
		sv = NULL;
	fprintf(out, "SUMOMODEL-STANDIN 1\n# model file written by the slcompiler stand-in from %s\n", in);
	fprintf(out, "# name\tsymbol\ttype\telements\tdimension variables\tunit\tvalue\n");
	for (p = xml; (p = strchr(p, '<')) != NULL; p = end) {
		int variable = strncmp(p, "<variable", 9) == 0 && (p[9] == ' ' || p[9] == '>' || p[9] == '/');
		int parameter = strncmp(p, "<systemparameter", 16) == 0 && (p[16] == ' ' || p[16] == '/');
		end = strchr(p, '>');
		if (end == NULL)
			break;
		if (!variable && !parameter)
			continue;
		body_end = end;
		if (variable && end[-1] != '/') {
			body_end = strstr(end, "</variable>");
			if (body_end == NULL)
				body_end = end;
		}
		put_variable(out, p, end, body_end, sv, sv_end);
		count++;
		end = body_end;
	}
	free(xml);
	return fclose(out) == 0 ? 0 : 4;
}

/*
 * Checks the arguments (return codes as the wrapper reads them: -1 input not set, -2 line split, -3 output not set,
 * -4 input missing, -5 build path empty, -6 build path missing, -7 source folder missing, -8 already running),
 * then writes the model file. The flags, thread count, benchmark and compile switches change nothing here.
 */
EXPORT int SLCompile(const char *in_file, const char *out_file, const char *src_dir, int lines_split,
		     const char *build_path, const char *flags, int threads, int benchmark, int compile)
{
	char *in = arg(in_file), *out = arg(out_file), *src = arg(src_dir), *build = arg(build_path);
	struct stat st;
	int result = 0;

	if (state == 2)
		result = -8;
	else if (in == NULL || in[0] == '\0')
		result = -1;
	else if (lines_split < 0)
		result = -2;
	else if (out == NULL || out[0] == '\0')
		result = -3;
	else if (stat(in, &st) != 0)
		result = -4;
	else if (build == NULL || build[0] == '\0')
		result = -5;
	else if (!is_dir(build))
		result = -6;
	else if (src != NULL && src[0] != '\0' && !is_dir(src))
		result = -7;

	if (result == 0) {
		state = 2;
		progress = 0;
		state = translate(in, out);
		progress = 100;
	}
	free(in);
	free(out);
	free(src);
	free(build);
	return result;
}

EXPORT int getCompilationSuccess(void)
{
	return -state;
}

EXPORT int getProgress(void)
{
	return progress;
}

EXPORT int killSlCompiler(void)
{
	if (state == 2)
		state = 3;
	return 0;
}
