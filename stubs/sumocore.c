/*
 * Stand-in for sumocore.dll, the native simulation core that Engine/SumoCore.cs loads and binds (every csumo_*
 * export that SumoCore.LoadCore asks for). It computes no process model. It keeps the variables of the model file
 * that the slcompiler stand-in wrote (names, Sumo symbols, types, units, values), takes the text commands the program
 * sends, runs the time from 0 to Sumo__StopTime in Sumo__DataComm steps (milliseconds) while calling the data-comm
 * callback, then posts message 530004 and calls the finished callback. Commands run on the session's own thread,
 * as the real core's do; messages ("<6-digit code> <text>", '#' separated) are announced through the message callback.
 * Its licence calls always refuse: no file is a valid licence, the licence is never active, and no dates are given.
 *
 * Strings from the program arrive as pinned .NET byte arrays without a terminating zero (SumoCore.cs says so); the
 * array's length, stored by the runtime in the 8 bytes before the first element, gives where they end.
 */
#define _GNU_SOURCE
#include <locale.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

enum { T_REAL, T_INT, T_BOOL, T_STRING, T_REALARRAY };
enum { IDLE, RUNNING, PAUSED };

#define MS_PER_DAY 86400000.0

typedef int (*callback_f)(void *handle);

struct var {
	char *name, *symbol, *unit, *dimvars, *text;
	int type, size;
	long long integer;
	double *real;
};

struct snapshot {
	struct snapshot *next;
	char *name;
	long long time;
	char **values;
};

struct command {
	struct command *next;
	char *text;
	int blocking, done;
};

struct core {
	pthread_mutex_t lock;
	pthread_cond_t wake, done;
	struct var *vars;
	int nvars, *types;
	struct snapshot *snapshots;
	callback_f datacomm, message, finished;
	struct command *head, *tail;
	pthread_t thread;
	int session, quit, state;
	long long time;
	char mode[64], initial_mode[64];
	char *path, *tsv_file, *tsv_set, **tables;
	int ntables;
	char *messages;
	size_t nmessages;
};

/* ---------- small helpers ---------- */

static __thread char *answer;
static __thread size_t answer_size;

/* the buffer returned to the caller; it stays valid until the next call on the same thread */
static char *reply(const char *text)
{
	size_t n = strlen(text) + 1;
	if (n > answer_size) {
		answer = realloc(answer, n);
		answer_size = n;
	}
	memcpy(answer, text, n);
	return answer;
}

/* a copy of a string sent by the program: a .NET byte array without terminator (see the top), or a C string */
static char *arg(const char *p)
{
	size_t n;
	uint32_t length, high;
	char *s;
	if (p == NULL)
		return strdup("");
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

static locale_t c_locale(void)
{
	static locale_t loc;
	if (loc == (locale_t)0)
		loc = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
	return loc;
}

static double to_double(const char *s)
{
	return strtod_l(s, NULL, c_locale());
}

static void format_double(char *buf, size_t size, double v)
{
	locale_t old = uselocale(c_locale());
	snprintf(buf, size, "%.15g", v);
	uselocale(old);
}

struct text {
	char *s;
	size_t n, size;
};

static void add(struct text *t, const char *s)
{
	size_t n = strlen(s);
	if (t->n + n + 1 > t->size) {
		t->size = (t->n + n + 1) * 2;
		t->s = realloc(t->s, t->size);
	}
	memcpy(t->s + t->n, s, n + 1);
	t->n += n;
}

static void add_char(struct text *t, char c)
{
	char s[2] = { c, '\0' };
	add(t, s);
}

/* ---------- variables ---------- */

static void free_vars(struct core *c)
{
	int i;
	for (i = 0; i < c->nvars; i++) {
		free(c->vars[i].name);
		free(c->vars[i].symbol);
		free(c->vars[i].unit);
		free(c->vars[i].dimvars);
		free(c->vars[i].text);
		free(c->vars[i].real);
	}
	free(c->vars);
	free(c->types);
	c->vars = NULL;
	c->types = NULL;
	c->nvars = 0;
	while (c->snapshots != NULL) {
		struct snapshot *s = c->snapshots;
		c->snapshots = s->next;
		for (i = 0; s->values[i] != NULL; i++)
			free(s->values[i]);
		free(s->values);
		free(s->name);
		free(s);
	}
}

static struct var *find_name(struct core *c, const char *name)
{
	int i;
	for (i = 0; i < c->nvars; i++)
		if (strcmp(c->vars[i].name, name) == 0)
			return &c->vars[i];
	return NULL;
}

static struct var *find(struct core *c, const char *name)
{
	struct var *v = find_name(c, name);
	int i;
	if (v != NULL)
		return v;
	for (i = 0; i < c->nvars; i++)
		if (strcmp(c->vars[i].symbol, name) == 0)
			return &c->vars[i];
	return NULL;
}

/* the n-th variable of a type, as SumoCore counts ArrayIndex */
static struct var *nth(struct core *c, int type, int pos)
{
	int i;
	for (i = 0; i < c->nvars; i++)
		if (c->vars[i].type == type && pos-- == 0)
			return &c->vars[i];
	return NULL;
}

static void set_value(struct var *v, const char *value)
{
	char *end;
	int i;
	switch (v->type) {
	case T_REAL:
		v->real[0] = to_double(value);
		break;
	case T_INT:
		v->integer = strtoll(value, &end, 10);
		if (*end == '.' || *end == 'e' || *end == 'E')
			v->integer = (long long)to_double(value);
		break;
	case T_BOOL:
		v->integer = strncmp(value, "true", 4) == 0 || strncmp(value, "True", 4) == 0 || atoi(value) != 0;
		break;
	case T_STRING:
		free(v->text);
		v->text = strdup(value);
		break;
	case T_REALARRAY:
		for (i = 0; i < v->size && *value; i++) {
			v->real[i] = strtod_l(value, &end, c_locale());
			if (end == value)
				break;
			value = end;
		}
		break;
	}
}

static void get_value(struct var *v, struct text *t)
{
	char buf[64];
	int i;
	switch (v->type) {
	case T_REAL:
		format_double(buf, sizeof(buf), v->real[0]);
		add(t, buf);
		break;
	case T_INT:
	case T_BOOL:
		snprintf(buf, sizeof(buf), "%lld", v->integer);
		add(t, buf);
		break;
	case T_STRING:
		add(t, v->text);
		break;
	case T_REALARRAY:
		for (i = 0; i < v->size; i++) {
			format_double(buf, sizeof(buf), v->real[i]);
			if (i > 0)
				add_char(t, ' ');
			add(t, buf);
		}
		break;
	}
}

static struct var *new_var(struct core *c, const char *name, const char *symbol, int type, int size,
			   const char *dimvars, const char *unit)
{
	struct var *v;
	c->vars = realloc(c->vars, sizeof(struct var) * (c->nvars + 1));
	v = &c->vars[c->nvars++];
	memset(v, 0, sizeof(*v));
	v->name = strdup(name);
	v->symbol = strdup(*symbol ? symbol : name);
	v->type = type < T_REAL || type > T_REALARRAY ? T_REAL : type;
	v->size = v->type == T_REALARRAY && size > 0 ? size : 1;
	v->dimvars = strdup(dimvars);
	v->unit = strdup(unit);
	v->text = strdup("");
	v->real = calloc(v->size, sizeof(double));
	return v;
}

static long long int_var(struct core *c, const char *name)
{
	struct var *v = find(c, name);
	if (v == NULL)
		return 0;
	return v->type == T_REAL || v->type == T_REALARRAY ? (long long)v->real[0] : v->integer;
}

/* ---------- messages and callbacks ---------- */

static void post(struct core *c, const char *code, const char *text)
{
	callback_f cb;
	size_t n = strlen(code) + strlen(text) + 2;
	pthread_mutex_lock(&c->lock);
	c->messages = realloc(c->messages, c->nmessages + n + 1);
	if (c->nmessages > 0)
		c->messages[c->nmessages++] = '#';
	sprintf(c->messages + c->nmessages, "%s %s", code, text);
	c->nmessages += n - 1;
	cb = c->message;
	pthread_mutex_unlock(&c->lock);
	if (cb != NULL)
		cb(c);
}

static void call(struct core *c, callback_f *which)
{
	callback_f cb;
	pthread_mutex_lock(&c->lock);
	cb = *which;
	pthread_mutex_unlock(&c->lock);
	if (cb != NULL)
		cb(c);
}

/* ---------- text commands ---------- */

static void execute(struct core *c, const char *text);

/* reads a word or a "quoted" string at *p into a new string; NULL if there is none */
static char *token(const char **p)
{
	const char *s = *p, *e;
	char *t;
	while (*s == ' ' || *s == '\t')
		s++;
	if (*s == '\0')
		return NULL;
	if (*s == '"') {
		e = strchr(s + 1, '"');
		if (e == NULL)
			e = s + strlen(s);
		t = strndup(s + 1, e - s - 1);
		*p = *e ? e + 1 : e;
	} else {
		e = s + strcspn(s, " \t");
		t = strndup(s, e - s);
		*p = e;
	}
	return t;
}

static char *in_path(struct core *c, const char *file)
{
	char *full;
	if (file[0] == '/' || c->path == NULL || c->path[0] == '\0')
		return strdup(file);
	full = malloc(strlen(c->path) + strlen(file) + 2);
	sprintf(full, "%s%s%s", c->path, c->path[strlen(c->path) - 1] == '/' ? "" : "/", file);
	return full;
}

static void command_set(struct core *c, const char *rest)
{
	char *name = token(&rest), *open;
	struct var *v;
	int index = -1;
	while (*rest == ' ' || *rest == '\t')
		rest++;
	if (name == NULL) {
		post(c, "200010", "set: no variable given");
		return;
	}
	open = strchr(name, '(');
	if (open != NULL) {
		index = atoi(open + 1);
		*open = '\0';
	}
	pthread_mutex_lock(&c->lock);
	v = find(c, name);
	if (v != NULL && index >= 0 && v->type == T_REALARRAY && index < v->size)
		v->real[index] = to_double(rest);
	else if (v != NULL && index < 0)
		set_value(v, rest);
	pthread_mutex_unlock(&c->lock);
	if (v == NULL || (index >= 0 && (v->type != T_REALARRAY || index >= v->size))) {
		char msg[512];
		snprintf(msg, sizeof(msg), "set: unknown variable %s%s", name, open != NULL ? " element" : "");
		post(c, "200011", msg);
	}
	free(name);
}

static void command_save(struct core *c, const char *file)
{
	FILE *f = fopen(file, "w");
	struct text t = { 0 };
	int i;
	if (f == NULL) {
		post(c, "200020", "save: cannot write the state file");
		return;
	}
	pthread_mutex_lock(&c->lock);
	fprintf(f, "#time\t%lld\n", c->time);
	for (i = 0; i < c->nvars; i++) {
		t.n = 0;
		add(&t, "");
		get_value(&c->vars[i], &t);
		fprintf(f, "%s\t%s\n", c->vars[i].name, t.s);
	}
	pthread_mutex_unlock(&c->lock);
	free(t.s);
	fclose(f);
	post(c, "530045", "System state saved");
}

static void command_load(struct core *c, const char *file)
{
	FILE *f = fopen(file, "r");
	char *line = NULL, *tab;
	size_t size = 0;
	ssize_t n;
	struct var *v;
	if (f == NULL) {
		post(c, "200021", "load: cannot read the state file");
		return;
	}
	pthread_mutex_lock(&c->lock);
	while ((n = getline(&line, &size, f)) > 0) {
		if (line[n - 1] == '\n')
			line[n - 1] = '\0';
		tab = strchr(line, '\t');
		if (tab == NULL)
			continue;
		*tab = '\0';
		if (strcmp(line, "#time") == 0)
			c->time = atoll(tab + 1);
		else if ((v = find(c, line)) != NULL)
			set_value(v, tab + 1);
	}
	pthread_mutex_unlock(&c->lock);
	free(line);
	fclose(f);
	post(c, "530041", "System state loaded");
}

static void command_store(struct core *c, const char *name)
{
	struct snapshot *s;
	struct text t = { 0 };
	int i;
	pthread_mutex_lock(&c->lock);
	for (s = c->snapshots; s != NULL && strcmp(s->name, name) != 0; s = s->next)
		;
	if (s == NULL) {
		s = calloc(1, sizeof(*s));
		s->name = strdup(name);
		s->next = c->snapshots;
		c->snapshots = s;
	} else {
		for (i = 0; s->values[i] != NULL; i++)
			free(s->values[i]);
		free(s->values);
	}
	s->time = c->time;
	s->values = calloc(c->nvars + 1, sizeof(char *));
	for (i = 0; i < c->nvars; i++) {
		t.n = 0;
		add(&t, "");
		get_value(&c->vars[i], &t);
		s->values[i] = strdup(t.s);
	}
	pthread_mutex_unlock(&c->lock);
	free(t.s);
}

static void command_restore(struct core *c, const char *name)
{
	struct snapshot *s;
	int i;
	pthread_mutex_lock(&c->lock);
	for (s = c->snapshots; s != NULL && strcmp(s->name, name) != 0; s = s->next)
		;
	if (s != NULL) {
		c->time = s->time;
		for (i = 0; i < c->nvars && s->values[i] != NULL; i++)
			set_value(&c->vars[i], s->values[i]);
	}
	pthread_mutex_unlock(&c->lock);
	if (s == NULL)
		post(c, "200030", "restore: nothing stored under this name");
}

static void command_execute(struct core *c, const char *file)
{
	FILE *f = fopen(file, "r");
	struct text t = { 0 };
	char buf[4096];
	size_t n;
	if (f == NULL) {
		post(c, "200040", "execute: cannot read the script");
		return;
	}
	add(&t, "");
	while ((n = fread(buf, 1, sizeof(buf) - 1, f)) > 0) {
		buf[n] = '\0';
		add(&t, buf);
	}
	fclose(f);
	execute(c, t.s);
	free(t.s);
}

/* writetsv "file" "set" names the file and the parameter set; writetsv alone writes the time and the variables
   the set lists (the first field of each line), or every REAL variable if it names none */
static void command_writetsv(struct core *c, const char *rest)
{
	char *file = token(&rest), *set = token(&rest);
	char *line = NULL, *end;
	size_t size = 0;
	ssize_t n;
	struct text head = { 0 }, row = { 0 };
	char buf[64];
	FILE *f;
	int i, listed = 0;
	if (file != NULL) {
		free(c->tsv_file);
		free(c->tsv_set);
		c->tsv_file = file;
		c->tsv_set = set != NULL ? set : strdup("");
		return;
	}
	if (c->tsv_file == NULL || (f = fopen(c->tsv_file, "w")) == NULL) {
		post(c, "200050", "writetsv: no file to write");
		return;
	}
	add(&head, "time");
	pthread_mutex_lock(&c->lock);
	format_double(buf, sizeof(buf), c->time / MS_PER_DAY);
	add(&row, buf);
	FILE *s = fopen(c->tsv_set, "r");
	while (s != NULL && (n = getline(&line, &size, s)) > 0) {
		struct var *v;
		end = line + strcspn(line, "\t\r\n");
		*end = '\0';
		if ((v = find(c, line)) != NULL) {
			add_char(&head, '\t');
			add(&head, v->name);
			add_char(&row, '\t');
			get_value(v, &row);
			listed++;
		}
	}
	for (i = 0; listed == 0 && i < c->nvars; i++) {
		if (c->vars[i].type != T_REAL)
			continue;
		add_char(&head, '\t');
		add(&head, c->vars[i].name);
		add_char(&row, '\t');
		get_value(&c->vars[i], &row);
	}
	pthread_mutex_unlock(&c->lock);
	if (s != NULL)
		fclose(s);
	fprintf(f, "%s\n%s\n", head.s, row.s);
	fclose(f);
	free(line);
	free(head.s);
	free(row.s);
	post(c, "530047", "TSV written");
}

static void command_loadtsv(struct core *c, const char *rest, int load)
{
	char *file = token(&rest), *full;
	int i;
	if (file == NULL) {
		post(c, "200060", load ? "loadtsv: no file given" : "unloadtsv: no file given");
		return;
	}
	full = in_path(c, file);
	free(file);
	pthread_mutex_lock(&c->lock);
	for (i = 0; i < c->ntables && strcmp(c->tables[i], full) != 0; i++)
		;
	if (!load && i < c->ntables) {
		free(c->tables[i]);
		c->tables[i] = c->tables[--c->ntables];
	}
	if (load && i == c->ntables && access(full, R_OK) == 0) {
		c->tables = realloc(c->tables, sizeof(char *) * (c->ntables + 1));
		c->tables[c->ntables++] = full;
		full = NULL;
	}
	pthread_mutex_unlock(&c->lock);
	if (load && full != NULL && i == c->ntables)
		post(c, "200061", "loadtsv: cannot read the table");
	free(full);
}

static void run_command(struct core *c, const char *cmd)
{
	const char *rest = cmd;
	char *verb = token(&rest), *word;
	char msg[600];
	if (verb == NULL)
		return;
	while (*rest == ' ' || *rest == '\t')
		rest++;

	if (strcmp(verb, "start") == 0) {
		pthread_mutex_lock(&c->lock);
		c->time = 0;
		c->state = RUNNING;
		pthread_mutex_unlock(&c->lock);
		post(c, "530002", "Simulation started");
		call(c, &c->datacomm);
	} else if (strcmp(verb, "resume") == 0) {
		pthread_mutex_lock(&c->lock);
		c->state = RUNNING;
		pthread_mutex_unlock(&c->lock);
		post(c, "530008", "Simulation running");
	} else if (strcmp(verb, "pause") == 0) {
		pthread_mutex_lock(&c->lock);
		if (c->state == RUNNING)
			c->state = PAUSED;
		pthread_mutex_unlock(&c->lock);
		post(c, "530003", "Simulation paused");
	} else if (strcmp(verb, "exit") == 0) {
		pthread_mutex_lock(&c->lock);
		c->quit = 1;
		c->state = IDLE;
		pthread_mutex_unlock(&c->lock);
	} else if (strcmp(verb, "set") == 0) {
		command_set(c, rest);
	} else if (strcmp(verb, "maptoic") == 0) {
		pthread_mutex_lock(&c->lock);
		c->time = 0;
		pthread_mutex_unlock(&c->lock);
	} else if (strcmp(verb, "mode") == 0) {
		word = token(&rest);
		snprintf(c->mode, sizeof(c->mode), "%s", word != NULL ? word : "dynamic");
		free(word);
		snprintf(msg, sizeof(msg), "mode: %s", c->mode);
		post(c, "530020", msg);
	} else if (strcmp(verb, "path") == 0) {
		word = token(&rest);
		free(c->path);
		c->path = word != NULL ? word : strdup("");
	} else if (strcmp(verb, "save") == 0 || strcmp(verb, "load") == 0 || strcmp(verb, "execute") == 0) {
		char *file = token(&rest), *full;
		if (file == NULL) {
			snprintf(msg, sizeof(msg), "%s: no file given", verb);
			post(c, "200070", msg);
		} else {
			full = in_path(c, file);
			if (verb[0] == 's')
				command_save(c, full);
			else if (verb[0] == 'l')
				command_load(c, full);
			else
				command_execute(c, full);
			free(full);
			free(file);
		}
	} else if (strcmp(verb, "store") == 0 || strcmp(verb, "restore") == 0) {
		word = token(&rest);
		if (verb[0] == 's')
			command_store(c, word != NULL ? word : "");
		else
			command_restore(c, word != NULL ? word : "");
		free(word);
	} else if (strcmp(verb, "loadtsv") == 0 || strcmp(verb, "unloadtsv") == 0) {
		command_loadtsv(c, rest, verb[0] == 'l');
	} else if (strcmp(verb, "writetsv") == 0) {
		command_writetsv(c, rest);
	} else {
		snprintf(msg, sizeof(msg), "Unknown command: %.500s", cmd);
		post(c, "200001", msg);
	}
	free(verb);
}

/* runs a text of commands: separated by ';' or line ends (not inside quotes), '#' starts a comment line */
static void execute(struct core *c, const char *text)
{
	const char *p = text, *s;
	int quoted;
	while (*p) {
		while (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n' || *p == ';')
			p++;
		if (*p == '#') {
			p += strcspn(p, "\n");
			continue;
		}
		for (s = p, quoted = 0; *p && (quoted || (*p != ';' && *p != '\n' && *p != '\r')); p++)
			if (*p == '"')
				quoted = !quoted;
		if (p > s) {
			char *cmd = strndup(s, p - s);
			size_t n = strlen(cmd);
			while (n > 0 && (cmd[n - 1] == ' ' || cmd[n - 1] == '\t'))
				cmd[--n] = '\0';
			run_command(c, cmd);
			free(cmd);
		}
	}
}

/* ---------- the session ---------- */

/* one data-comm step of a run; the run ends at the stop time */
static void step(struct core *c)
{
	long long stop, datacomm;
	int finished;
	pthread_mutex_lock(&c->lock);
	stop = int_var(c, "Sumo__StopTime");
	datacomm = int_var(c, "Sumo__DataComm");
	if (datacomm < 1)
		datacomm = 1;
	finished = c->time >= stop;
	if (!finished) {
		c->time = c->time + datacomm < stop ? c->time + datacomm : stop;
	} else {
		c->state = IDLE;
	}
	pthread_mutex_unlock(&c->lock);
	if (!finished) {
		call(c, &c->datacomm);
	} else {
		post(c, "530004", "Simulation finished");
		call(c, &c->finished);
	}
}

static void *session(void *handle)
{
	struct core *c = handle;
	struct command *cmd;
	post(c, "530049", "Model initialized");
	pthread_mutex_lock(&c->lock);
	while (!c->quit) {
		if (c->head != NULL) {
			cmd = c->head;
			c->head = cmd->next;
			if (c->head == NULL)
				c->tail = NULL;
			pthread_mutex_unlock(&c->lock);
			execute(c, cmd->text);
			pthread_mutex_lock(&c->lock);
			if (cmd->blocking) {
				cmd->done = 1;
				pthread_cond_broadcast(&c->done);
			} else {
				free(cmd->text);
				free(cmd);
			}
		} else if (c->state == RUNNING) {
			pthread_mutex_unlock(&c->lock);
			step(c);
			pthread_mutex_lock(&c->lock);
		} else {
			pthread_cond_wait(&c->wake, &c->lock);
		}
	}
	/* commands still queued are dropped; whoever waits for one is released */
	while ((cmd = c->head) != NULL) {
		c->head = cmd->next;
		if (cmd->blocking) {
			cmd->done = 1;
		} else {
			free(cmd->text);
			free(cmd);
		}
	}
	c->tail = NULL;
	pthread_cond_broadcast(&c->done);
	pthread_mutex_unlock(&c->lock);
	return NULL;
}

static int on_session_thread(struct core *c)
{
	return c->session && pthread_equal(pthread_self(), c->thread);
}

static void enqueue(struct core *c, const char *command, int blocking)
{
	struct command *cmd;
	if (!c->session || (blocking && on_session_thread(c))) {
		execute(c, command);
		return;
	}
	cmd = calloc(1, sizeof(*cmd));
	cmd->text = strdup(command);
	cmd->blocking = blocking;
	pthread_mutex_lock(&c->lock);
	if (c->tail != NULL)
		c->tail->next = cmd;
	else
		c->head = cmd;
	c->tail = cmd;
	pthread_cond_signal(&c->wake);
	if (blocking) {
		while (!cmd->done)
			pthread_cond_wait(&c->done, &c->lock);
		free(cmd->text);
		free(cmd);
	}
	pthread_mutex_unlock(&c->lock);
}

/* ---------- exports ---------- */

EXPORT void *csumo_create(void)
{
	struct core *c = calloc(1, sizeof(*c));
	pthread_mutex_init(&c->lock, NULL);
	pthread_cond_init(&c->wake, NULL);
	pthread_cond_init(&c->done, NULL);
	strcpy(c->mode, "dynamic");
	return c;
}

EXPORT void csumo_wait_for_finished(void *handle)
{
	struct core *c = handle;
	if (c->session && !on_session_thread(c)) {
		pthread_join(c->thread, NULL);
		c->session = 0;
	}
}

EXPORT void csumo_force_quit(void *handle)
{
	struct core *c = handle;
	pthread_mutex_lock(&c->lock);
	c->quit = 1;
	c->state = IDLE;
	pthread_cond_broadcast(&c->wake);
	pthread_mutex_unlock(&c->lock);
}

EXPORT void csumo_destroy(void *handle)
{
	struct core *c = handle;
	int i;
	csumo_force_quit(c);
	csumo_wait_for_finished(c);
	free_vars(c);
	for (i = 0; i < c->ntables; i++)
		free(c->tables[i]);
	free(c->tables);
	free(c->path);
	free(c->tsv_file);
	free(c->tsv_set);
	free(c->messages);
	free(c);
}

/* starts the session: on its own thread, or on the caller's until "exit" */
EXPORT void csumo_start_core_session(void *handle, short separate_thread)
{
	struct core *c = handle;
	if (c->session && !c->quit) {
		post(c, "530049", "Model initialized");
		return;
	}
	csumo_wait_for_finished(c);
	c->quit = 0;
	c->state = IDLE;
	if (separate_thread) {
		c->session = 1;
		if (pthread_create(&c->thread, NULL, session, c) != 0) {
			c->session = 0;
			post(c, "200100", "Cannot start the core session");
		}
	} else {
		session(c);
	}
}

EXPORT void csumo_command_send(void *handle, const char *command)
{
	char *text = arg(command);
	enqueue(handle, text, 0);
	free(text);
}

EXPORT void csumo_command_send_blocking(void *handle, const char *command)
{
	char *text = arg(command);
	enqueue(handle, text, 1);
	free(text);
}

EXPORT void csumo_datacomm_callback_register(void *handle, callback_f callback)
{
	struct core *c = handle;
	pthread_mutex_lock(&c->lock);
	c->datacomm = callback;
	pthread_mutex_unlock(&c->lock);
}

EXPORT void csumo_message_callback_register(void *handle, callback_f callback)
{
	struct core *c = handle;
	pthread_mutex_lock(&c->lock);
	c->message = callback;
	pthread_mutex_unlock(&c->lock);
}

EXPORT void csumo_datacomm_simulation_finished_register(void *handle, callback_f callback)
{
	struct core *c = handle;
	pthread_mutex_lock(&c->lock);
	c->finished = callback;
	pthread_mutex_unlock(&c->lock);
}

/* all messages since the last call, joined by the delimiter */
EXPORT char *csumo_messages_get_all(void *handle, char delimiter)
{
	struct core *c = handle;
	char *r;
	size_t i;
	pthread_mutex_lock(&c->lock);
	for (i = 0; i < c->nmessages; i++)
		if (c->messages[i] == '#')
			c->messages[i] = delimiter;
	r = reply(c->nmessages > 0 ? c->messages : "");
	c->nmessages = 0;
	pthread_mutex_unlock(&c->lock);
	return r;
}

static char *list(struct core *c, char delimiter, int symbols)
{
	struct text t = { 0 };
	char *r;
	int i;
	add(&t, "");
	pthread_mutex_lock(&c->lock);
	for (i = 0; i < c->nvars; i++) {
		if (i > 0)
			add_char(&t, delimiter);
		add(&t, symbols ? c->vars[i].symbol : c->vars[i].name);
	}
	pthread_mutex_unlock(&c->lock);
	r = reply(t.s);
	free(t.s);
	return r;
}

EXPORT char *csumo_get_variables(void *handle, unsigned char delimiter)
{
	return list(handle, (char)delimiter, 0);
}

EXPORT char *csumo_get_variables_sumosymbol(void *handle, unsigned char delimiter)
{
	return list(handle, (char)delimiter, 1);
}

EXPORT int *csumo_get_variables_types(void *handle, int *size)
{
	struct core *c = handle;
	if (size != NULL)
		*size = c->nvars;
	return c->types;
}

EXPORT char *csumo_var_get(void *handle, const char *name)
{
	struct core *c = handle;
	char *n = arg(name), *open = strchr(n, '('), *r;
	struct text t = { 0 };
	char buf[64];
	struct var *v;
	int index = -1;
	if (open != NULL) {
		index = atoi(open + 1);
		*open = '\0';
	}
	add(&t, "");
	pthread_mutex_lock(&c->lock);
	v = find(c, n);
	if (v != NULL && index < 0) {
		get_value(v, &t);
	} else if (v != NULL && v->type == T_REALARRAY && index < v->size) {
		format_double(buf, sizeof(buf), v->real[index]);
		add(&t, buf);
	}
	pthread_mutex_unlock(&c->lock);
	r = reply(t.s);
	free(t.s);
	free(n);
	return r;
}

EXPORT char *csumo_var_get_dimension_variables(void *handle, const char *name, char delimiter)
{
	struct core *c = handle;
	char *n = arg(name), *r, *p;
	struct var *v;
	pthread_mutex_lock(&c->lock);
	v = find(c, n);
	r = reply(v != NULL ? v->dimvars : "");
	pthread_mutex_unlock(&c->lock);
	for (p = r; *p; p++)
		if (*p == '|')
			*p = delimiter;
	free(n);
	return r;
}

EXPORT double csumo_var_get_pvt_pos(void *handle, int pos)
{
	struct core *c = handle;
	struct var *v;
	double r = 0;
	pthread_mutex_lock(&c->lock);
	if ((v = nth(c, T_REAL, pos)) != NULL)
		r = v->real[0];
	pthread_mutex_unlock(&c->lock);
	return r;
}

EXPORT double csumo_var_get_pvtarray_pos(void *handle, int pos, int element)
{
	struct core *c = handle;
	struct var *v;
	double r = 0;
	pthread_mutex_lock(&c->lock);
	if ((v = nth(c, T_REALARRAY, pos)) != NULL && element >= 0 && element < v->size)
		r = v->real[element];
	pthread_mutex_unlock(&c->lock);
	return r;
}

EXPORT long long csumo_var_get_int_pos(void *handle, int pos)
{
	struct core *c = handle;
	struct var *v;
	long long r = 0;
	pthread_mutex_lock(&c->lock);
	if ((v = nth(c, T_INT, pos)) != NULL)
		r = v->integer;
	pthread_mutex_unlock(&c->lock);
	return r;
}

EXPORT int csumo_var_get_pvtarray_size(void *handle, const char *name)
{
	struct core *c = handle;
	char *n = arg(name);
	struct var *v;
	int r;
	pthread_mutex_lock(&c->lock);
	v = find(c, n);
	r = v != NULL ? v->size : 0;
	pthread_mutex_unlock(&c->lock);
	free(n);
	return r;
}

EXPORT int csumo_var_get_pvtarray_size_pos(void *handle, int pos)
{
	struct core *c = handle;
	struct var *v;
	int r;
	pthread_mutex_lock(&c->lock);
	v = nth(c, T_REALARRAY, pos);
	r = v != NULL ? v->size : 0;
	pthread_mutex_unlock(&c->lock);
	return r;
}

/* the simulation time in days */
EXPORT double csumo_var_get_time_double(void *handle)
{
	struct core *c = handle;
	double r;
	pthread_mutex_lock(&c->lock);
	r = c->time / MS_PER_DAY;
	pthread_mutex_unlock(&c->lock);
	return r;
}

/* the simulation time in milliseconds */
EXPORT int csumo_var_get_time_int(void *handle)
{
	struct core *c = handle;
	int r;
	pthread_mutex_lock(&c->lock);
	r = (int)c->time;
	pthread_mutex_unlock(&c->lock);
	return r;
}

EXPORT char *csumo_model_get_variable_info_unit(void *handle, const char *name)
{
	struct core *c = handle;
	char *n = arg(name), *r;
	struct var *v;
	pthread_mutex_lock(&c->lock);
	v = find(c, n);
	r = reply(v != NULL ? v->unit : "");
	pthread_mutex_unlock(&c->lock);
	free(n);
	return r;
}

EXPORT void csumo_set_initial_mode(void *handle, const char *mode)
{
	struct core *c = handle;
	char *m = arg(mode);
	snprintf(c->initial_mode, sizeof(c->initial_mode), "%s", m);
	free(m);
}

/* splits a line at tabs in place; empty fields are kept */
static int fields(char *line, char **field, int max)
{
	int n = 0;
	field[n++] = line;
	while (n < max && (line = strchr(line, '\t')) != NULL) {
		*line++ = '\0';
		field[n++] = line;
	}
	return n;
}

/*
 * Loads the model file that the slcompiler stand-in wrote: a first line "SUMOMODEL-STANDIN 1", then one line per
 * variable: name, Sumo symbol, type code (0 REAL, 1 INT, 2 BOOL, 3 STRING, 4 REALARRAY), element count,
 * dimension variables ('|' separated), unit and initial value, separated by tabs. Returns 0 when loaded,
 * 1 if the file cannot be read, 2 if it is not such a model file.
 */
EXPORT int csumo_model_load(void *handle, const char *path)
{
	struct core *c = handle;
	char *file = arg(path), *line = NULL, *f[7];
	size_t size = 0;
	ssize_t n;
	FILE *in = fopen(file, "r");
	struct var *v;
	int i, ok;
	free(file);
	if (in == NULL)
		return 1;
	n = getline(&line, &size, in);
	ok = n > 0 && strncmp(line, "SUMOMODEL-STANDIN 1", 19) == 0;
	pthread_mutex_lock(&c->lock);
	free_vars(c);
	c->time = 0;
	c->state = IDLE;
	while (ok && (n = getline(&line, &size, in)) > 0) {
		while (n > 0 && (line[n - 1] == '\n' || line[n - 1] == '\r'))
			line[--n] = '\0';
		if (n == 0 || line[0] == '#')
			continue;
		if (fields(line, f, 7) < 7)
			continue;
		/* a name given twice (a system parameter that is also a model variable) is one variable; the later
		   line's symbol and unit, where given, are kept */
		if ((v = find_name(c, f[0])) != NULL) {
			if (f[1][0] != '\0') {
				free(v->symbol);
				v->symbol = strdup(f[1]);
			}
			if (f[5][0] != '\0') {
				free(v->unit);
				v->unit = strdup(f[5]);
			}
		} else {
			v = new_var(c, f[0], f[1], atoi(f[2]), atoi(f[3]), f[4], f[5]);
		}
		if (f[6][0] != '\0')
			set_value(v, f[6]);
	}
	if (ok) {
		/* the core's own run settings, if the model does not name them */
		if (find(c, "Sumo__StopTime") == NULL)
			new_var(c, "Sumo__StopTime", "StopTime", T_INT, 1, "", "ms");
		if (find(c, "Sumo__DataComm") == NULL)
			set_value(new_var(c, "Sumo__DataComm", "DataComm", T_INT, 1, "", "ms"), "3600000");
		c->types = malloc(sizeof(int) * c->nvars);
		for (i = 0; i < c->nvars; i++)
			c->types[i] = c->vars[i].type;
	}
	pthread_mutex_unlock(&c->lock);
	free(line);
	fclose(in);
	return ok ? 0 : 2;
}

EXPORT int csumo_model_unload(void *handle)
{
	struct core *c = handle;
	pthread_mutex_lock(&c->lock);
	free_vars(c);
	c->state = IDLE;
	c->time = 0;
	pthread_mutex_unlock(&c->lock);
	return 0;
}

/* ---------- licence: always refused ---------- */

EXPORT short csumo_license_is_valid(void *handle, const char *file)
{
	return 0;
}

EXPORT char *csumo_license_is_valid_details(void *handle)
{
	return reply("No valid licence: this core accepts no licence file.");
}

/* this machine's id (/etc/machine-id), or its host name */
EXPORT char *csumo_license_machine_identification_code(void *handle)
{
	char id[256] = "";
	FILE *f = fopen("/etc/machine-id", "r");
	if (f == NULL)
		f = fopen("/var/lib/dbus/machine-id", "r");
	if (f != NULL) {
		if (fgets(id, sizeof(id), f) == NULL)
			id[0] = '\0';
		fclose(f);
	}
	id[strcspn(id, "\r\n")] = '\0';
	if (id[0] == '\0')
		gethostname(id, sizeof(id) - 1);
	return reply(id);
}

EXPORT char *csumo_license_get_licensetype(void *handle)
{
	return reply("");
}

EXPORT char *csumo_license_get_startdate(void *handle)
{
	return reply("");
}

EXPORT char *csumo_license_get_enddate(void *handle)
{
	return reply("");
}

/* 1: no valid licence (5 would mean a demo licence, 9 a viewer licence) */
EXPORT int csumo_license_get_errorcode(void *handle)
{
	return 1;
}

EXPORT int csumo_license_update_dongle(void *handle, const char *file)
{
	return 1;
}

/* 0 would mean active */
EXPORT int csumo_license_is_active(void *handle)
{
	return 1;
}
